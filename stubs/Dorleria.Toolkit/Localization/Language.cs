// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): texts read from
// language files of the form
//   <languages default="ru"><language id="ru" name="Русский"><text key="...">...</text></language></languages>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorleria.Toolkit.Localization
{
    public class Language : ILocalizationProvider, ISyncronizable
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_texts = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, string> m_fullNames = new Dictionary<string, string>();
        private string m_currentLanguage;

        public object SyncRoot { get; } = new object();

        public string DefaultLanguageShortName { get; private set; } = "ru";

        public event EventHandler CurrentLanguageChanged;

        public event EventHandler CurrentLanguageUpdated;

        public void Initialization(IList<string> xmlSourceFileList)
        {
            lock (SyncRoot)
            {
                m_texts.Clear();
                foreach (var file in xmlSourceFileList.Where(File.Exists))
                {
                    var root = XDocument.Load(file).Root;
                    DefaultLanguageShortName = (string)root.Attribute("default") ?? DefaultLanguageShortName;
                    foreach (var language in root.Elements("language"))
                    {
                        var id = (string)language.Attribute("id");
                        m_fullNames[id] = (string)language.Attribute("name") ?? id;
                        if (!m_texts.TryGetValue(id, out var texts))
                        {
                            m_texts[id] = texts = new Dictionary<string, string>();
                        }

                        foreach (var text in language.Elements("text"))
                        {
                            texts[(string)text.Attribute("key")] = text.Value;
                        }
                    }
                }
            }

            CurrentLanguageUpdated?.Invoke(this, EventArgs.Empty);
        }

        public string Get(string key, string defaultValue = null, string locale = null)
        {
            lock (SyncRoot)
            {
                return key != null && m_texts.TryGetValue(locale ?? CurrentLanguageShortName, out var texts)
                                   && texts.TryGetValue(key, out var value)
                    ? value
                    : defaultValue;
            }
        }

        public IEnumerable<string> GetAvailableIdList()
        {
            lock (SyncRoot)
            {
                return m_texts.TryGetValue(CurrentLanguageShortName, out var texts) ? texts.Keys.ToList() : new List<string>();
            }
        }

        public string GetFullName(string shortName)
        {
            lock (SyncRoot)
            {
                return m_fullNames.TryGetValue(shortName, out var name) ? name : shortName;
            }
        }

        string ILocalizationProvider.CurrentLanguageShortName
        {
            get => CurrentLanguageShortName;
            set
            {
                if (value == CurrentLanguageShortName)
                {
                    return;
                }

                m_currentLanguage = value;
                CurrentLanguageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private string CurrentLanguageShortName => m_currentLanguage ?? DefaultLanguageShortName;

        IEnumerable<string> ILocalizationProvider.AvailableLanguageShortNameList
        {
            get
            {
                lock (SyncRoot)
                {
                    return m_texts.Keys.ToList();
                }
            }
        }
    }
}
