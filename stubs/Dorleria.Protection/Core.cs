// Stand-in for the maker's hardware-key licence library (Dorleria.Protection, not served by any
// registry): the contracts the program registers. No key is ever present, so every feature is refused.
namespace Dorleria.Protection.Core.Services.FeatureResolver
{
    /// <summary>
    /// Maps a feature name of the program to the feature id stored in the key.
    /// </summary>
    public interface IFeatureResolver<TFeature>
    {
        TFeature Resolve(string featureName);
    }
}

namespace Dorleria.Protection.Core.Wrappers
{
    /// <summary>
    /// Access to a hardware key: whether it is present and which features it grants.
    /// </summary>
    public interface IProtectionWrapper<TFeature, TKeyId>
    {
        bool IsKeyPresent(TKeyId keyId);

        bool HasFeature(TKeyId keyId, TFeature feature);
    }
}

namespace Dorleria.Protection.Core.Services.SecurityChecker
{
    public interface ISecurityChecker
    {
        void ActivateSecurityCheck();
    }
}

namespace Dorleria.Protection.Core.Services.ProtectionService
{
    using Dorleria.Protection.Core.Services.FeatureResolver;
    using Dorleria.Protection.Core.Wrappers;

    public interface IProtectionService<TFeature, TKeyId>
    {
        bool HasFeature(string featureName);
    }

    /// <summary>
    /// A feature is granted when a key is present and grants the feature's id.
    /// </summary>
    public class ProtectionService<TFeature, TKeyId> : IProtectionService<TFeature, TKeyId>
    {
        private readonly IProtectionWrapper<TFeature, TKeyId> m_wrapper;
        private readonly IFeatureResolver<TFeature> m_featureResolver;

        public ProtectionService(IProtectionWrapper<TFeature, TKeyId> wrapper, IFeatureResolver<TFeature> featureResolver)
        {
            m_wrapper = wrapper;
            m_featureResolver = featureResolver;
        }

        public bool HasFeature(string featureName)
        {
            var keyId = default(TKeyId);
            return m_wrapper.IsKeyPresent(keyId) && m_wrapper.HasFeature(keyId, m_featureResolver.Resolve(featureName));
        }
    }
}
