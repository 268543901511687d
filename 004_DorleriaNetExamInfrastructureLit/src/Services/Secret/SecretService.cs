/*
 * Returns a new Secrets value whose connection secrets carry a database password string fixed in
 * code.
 */
namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;

public class SecretService : ISecretService
{
    public Secrets RevealSecrets()
    {
        return new Secrets(
            new ConnectionSecrets(
                OfficialDatabasePassword: "<database-password>"));
    }
}
