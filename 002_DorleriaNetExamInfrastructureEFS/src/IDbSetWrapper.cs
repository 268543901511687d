/*
 * Internal contract for a wrapper that updates its whole set through a given Context.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    internal interface IDbSetWrapper
    {
        void UpdateEntireSet(Context context);
    }
}
