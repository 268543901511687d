/*
 * Exposes one lazily created, process-wide localization object that forwards every
 * ILocalizationProvider and ISyncronizable member to an inner toolkit Language. The first read of
 * Instance runs the private constructor, which creates the inner object and loads "language.xml"
 * into it. Later calls, including another Initialization, go straight to the inner object. Event
 * subscriptions are attached to the inner object itself.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.Common;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Localization;

namespace Dorleria.IA_Testing
{
    public sealed class Language : ILocalizationProvider, ISyncronizable
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode makes creation thread-safe, so the constructor runs
        /// once even if several threads read Instance together.
        /// </summary>
        private static readonly Lazy<Language> s_xml = new Lazy<Language>(() => new Language());

        private readonly Dorleria.Toolkit.Localization.Language m_innerLanguage;

        private const string XmlSourceFile = "language.xml";

        public static Language Instance
        {
            get { return s_xml.Value; }
        }

        private Language()
        {
            m_innerLanguage = new Dorleria.Toolkit.Localization.Language();
            // Loading happens in the constructor, so translations are available from the first use
            // of Instance.
            m_innerLanguage.Initialization(new List<string> { XmlSourceFile });
        }

        public string GetFullName(string shortName)
        {
            // Calling through the interface reaches the member even if the inner class implements
            // it explicitly; the same cast is used below.
            return ((ILocalizationProvider)m_innerLanguage).GetFullName(shortName);
        }

        #region ILocalizationProvider Members

        public void Initialization(IList<string> xmlSourceFileList)
        {
            m_innerLanguage.Initialization(xmlSourceFileList);
        }

        /// <summary>
        /// CategoryMapper passes the category name here as defaultValue.
        /// </summary>
        public string Get(string key, string defaultValue = null, string locale = null)
        {
            return m_innerLanguage.Get(key, defaultValue, locale);
        }

        public IEnumerable<string> GetAvailableIdList()
        {
            return m_innerLanguage.GetAvailableIdList();
        }

        public string CurrentLanguageShortName
        {
            get { return ((ILocalizationProvider)m_innerLanguage).CurrentLanguageShortName; }
            set { ((ILocalizationProvider)m_innerLanguage).CurrentLanguageShortName = value; }
        }

        public string DefaultLanguageShortName
        {
            get { return m_innerLanguage.DefaultLanguageShortName; }
        }

        public IEnumerable<string> AvailableLanguageShortNameList
        {
            get { return ((ILocalizationProvider)m_innerLanguage).AvailableLanguageShortNameList; }
        }

        public event EventHandler CurrentLanguageChanged
        {
            // Handlers live on the inner object, so remove must be given the same delegate that
            // was added.
            add { m_innerLanguage.CurrentLanguageChanged += value; }
            remove { m_innerLanguage.CurrentLanguageChanged -= value; }
        }

        public event EventHandler CurrentLanguageUpdated
        {
            add { m_innerLanguage.CurrentLanguageUpdated += value; }
            remove { m_innerLanguage.CurrentLanguageUpdated -= value; }
        }

        #endregion

        #region ISyncronizable Members

        public object SyncRoot
        {
            // Callers that lock on this object lock the inner object's SyncRoot.
            get { return m_innerLanguage.SyncRoot; }
        }

        #endregion
    }
}
