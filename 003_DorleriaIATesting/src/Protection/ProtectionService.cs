/*
 * Answers whether the tester feature is licensed by asking the wrapped protection service,
 * received at construction, under the resolver's feature name.
 */
using Dorleria.Protection.Core.Services.ProtectionService;

namespace Dorleria.IA_Testing.Protection
{
    /// <summary>
    /// The program's licensed features, as the hardware key grants them.
    /// </summary>
    public class ProtectionService : IProtectionService
    {
        private readonly IProtectionService<uint, uint> m_protectionService;

        public ProtectionService(IProtectionService<uint, uint> protectionService)
        {
            m_protectionService = protectionService;
        }

        public bool HasTesterFeature()
        {
            // Passes the feature name as it stands; no id is looked up here.
            return m_protectionService.HasFeature(IATestingFeatureResolver.TesterFeature);
        }
    }
}
