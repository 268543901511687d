/*
 * Answers a single yes-or-no query: whether the tester feature is available.
 */
namespace Dorleria.IA_Testing.Protection
{
    public interface IProtectionService
    {
        bool HasTesterFeature();
    }
}
