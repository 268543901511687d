/*
 * Binds the shared LiteDB wrapper to the default catalog path and returns the official database
 * password from the revealed secrets.
 */
using JetBrains.Annotations;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;

namespace Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;

[UsedImplicitly]
public class OfficialLiteDbDatabase : LiteDbDatabaseBase
{
    public OfficialLiteDbDatabase(ISecretService secretService) : base(secretService)
    {
    }

    protected override string GetPassword(Secrets secrets)
    {
        return secrets.ConnectionStrings.OfficialDatabasePassword;
    }
}
