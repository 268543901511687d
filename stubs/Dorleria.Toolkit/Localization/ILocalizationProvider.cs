// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): the source of the
// program's texts in each language.
using System;
using System.Collections.Generic;

namespace Dorleria.Toolkit.Localization
{
    public interface ILocalizationProvider
    {
        /// <summary>
        /// Loads the texts from the files; a file that is missing gives none.
        /// </summary>
        void Initialization(IList<string> xmlSourceFileList);

        /// <summary>
        /// The text under the key in the language (the current one when none is given), or the
        /// default value.
        /// </summary>
        string Get(string key, string defaultValue = null, string locale = null);

        /// <summary>
        /// The keys of the current language's texts.
        /// </summary>
        IEnumerable<string> GetAvailableIdList();

        string GetFullName(string shortName);

        string CurrentLanguageShortName { get; set; }

        string DefaultLanguageShortName { get; }

        IEnumerable<string> AvailableLanguageShortNameList { get; }

        event EventHandler CurrentLanguageChanged;

        /// <summary>
        /// Raised when the texts have been loaded again.
        /// </summary>
        event EventHandler CurrentLanguageUpdated;
    }
}
