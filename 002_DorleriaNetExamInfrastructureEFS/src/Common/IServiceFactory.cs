namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    /// <summary>
    /// Creates services by their registered type.
    /// </summary>
    public interface IServiceFactory
    {
        TObject Create<TObject>() where TObject : IService;
    }
}
