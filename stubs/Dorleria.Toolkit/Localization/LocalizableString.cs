// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): a text known by a localization key.
namespace Dorleria.Toolkit.Localization
{
    /// <summary>
    /// A text under a localization key, with the text shown when no translation replaces it; format
    /// arguments fill its placeholders when it is shown.
    /// </summary>
    public class LocalizableString
    {
        private readonly string m_defaultText;
        private object[] m_formatArguments = new object[0];

        private LocalizableString(string key, string defaultText)
        {
            Key = key;
            m_defaultText = defaultText;
        }

        public string Key { get; }

        public static LocalizableString Create(string key, string defaultText)
        {
            return new LocalizableString(key, defaultText);
        }

        /// <summary>
        /// Sets the values of the placeholders ({0}, {1}, ...) and returns this string.
        /// </summary>
        public LocalizableString SetFormatArguments(params object[] args)
        {
            m_formatArguments = args;
            return this;
        }

        public override string ToString()
        {
            var text = Key == null || LocalizationService.Instance == null
                ? m_defaultText
                : LocalizationService.Instance.GetValueOrDefault(Key, m_defaultText);
            return m_formatArguments.Length == 0 ? text : string.Format(text, m_formatArguments);
        }

        public static explicit operator string(LocalizableString text)
        {
            return text?.ToString();
        }

        /// <summary>
        /// A plain text, shown as it is, with no key.
        /// </summary>
        public static implicit operator LocalizableString(string text)
        {
            return text == null ? null : new LocalizableString(null, text);
        }
    }
}
