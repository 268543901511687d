// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): the program's texts
// by key, from the last localization service created.
namespace Dorleria.Toolkit.Localization
{
    public interface ILocalizationService
    {
        string GetValueOrDefault(string key, string defaultValue);
    }

    public class LocalizationService : ILocalizationService
    {
        private readonly ILocalizationProvider m_provider;

        /// <summary>
        /// The service becomes the one that Instance gives.
        /// </summary>
        public LocalizationService(ILocalizationProvider provider)
        {
            m_provider = provider;
            Instance = this;
        }

        public static LocalizationService Instance { get; private set; }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return m_provider.Get(key, defaultValue);
        }
    }
}
