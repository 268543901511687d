/*
 * Resolves IDbVersionService from the given Unity container and runs UpdateDatabase before
 * UpdateContent; exceptions from either call are not caught here.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Unity;
namespace Dorleria.IA_Testing.Database
{
    internal static class DbUpdater
    {
        internal static void TryUpdateDb(IUnityContainer container)
        {
            IDbVersionService dbVersion = container.Resolve<IDbVersionService>();
            dbVersion.UpdateDatabase();
            dbVersion.UpdateContent();
        }
    }
}
