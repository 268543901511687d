// Stand-in for the Guardant hardware-key driver wrapped by the maker's licence library (not served by
// any registry). No key is ever present: the wrapper finds none and the security check grants nothing.
using Dorleria.Protection.Core.Services.SecurityChecker;
using Dorleria.Protection.Core.Wrappers;

namespace Dorleria.Protection.Guardant.Wrappers
{
    public class GuardantProtectionWrapper : IProtectionWrapper<uint, uint>
    {
        public bool IsKeyPresent(uint keyId) => false;

        public bool HasFeature(uint keyId, uint feature) => false;
    }
}

namespace Dorleria.Protection.WindowsSecurityChecker.Guardant.Services.SecurityChecker
{
    public class GuardantWindowSecurityChecker : ISecurityChecker
    {
        /// <summary>
        /// Would watch for the key while the program runs; with no key there is nothing to watch,
        /// and no feature is granted.
        /// </summary>
        public void ActivateSecurityCheck()
        {
        }
    }
}
