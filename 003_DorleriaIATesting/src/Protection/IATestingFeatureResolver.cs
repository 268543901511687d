using System.Collections.Generic;
using Dorleria.Protection.Core.Services.FeatureResolver;

namespace Dorleria.IA_Testing.Protection
{
    /// <summary>
    /// The features of this program by the ids the hardware key grants them under.
    /// </summary>
    public class IATestingFeatureResolver : IFeatureResolver<uint>
    {
        /// <summary>
        /// The virtual remote, for trying the program without a receiver.
        /// </summary>
        public const string TesterFeature = "Tester";

        private static readonly Dictionary<string, uint> s_featureIds = new Dictionary<string, uint>
        {
            { TesterFeature, 1 }
        };

        public uint Resolve(string featureName)
        {
            return s_featureIds[featureName];
        }
    }
}
