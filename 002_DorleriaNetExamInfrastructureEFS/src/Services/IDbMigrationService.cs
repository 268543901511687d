/*
 * Migration contract giving the highest supported database and content versions, plus
 * bool-returning updates driven by an IDbVersionService.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IDbMigrationService
    {
        int MaxSupportedDbVersion { get; }
        string MaxSupportedContentVersion { get; }

        bool UpdateContent(IDbVersionService versionService);

        bool UpdateDatabase(IDbVersionService versionService);
    }
}
