/*
 * Contract for producing new units of work; ServiceFactory calls it once per service built.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public interface IUnitOfWorkFactory
    {
        IUnitOfWork Create();
    }
}
