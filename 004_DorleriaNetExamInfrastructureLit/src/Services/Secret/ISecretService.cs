/*
 * Declares one call, RevealSecrets, that returns a Secrets value.
 */
namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;

public interface ISecretService
{
    Secrets RevealSecrets();
}
