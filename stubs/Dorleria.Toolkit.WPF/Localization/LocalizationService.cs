// Stand-in for the maker's Dorleria.Toolkit.WPF library (not served by any registry): the program's
// texts by key for its windows, from the last such service created.
using Dorleria.Toolkit.Localization;

namespace Dorleria.Toolkit.WPF.Localization
{
    public class LocalizationService : Toolkit.Localization.LocalizationService
    {
        public LocalizationService(ILocalizationProvider provider)
            : base(provider)
        {
            Instance = this;
        }

        public new static LocalizationService Instance { get; private set; }
    }
}
