// Stand-in for the maker's Dorleria.Toolkit.WPF library (not served by any registry): the base of the
// program's Application.
using System;
using System.Linq;
using System.Windows;

namespace Dorleria.Toolkit.WPF
{
    public class DorleriaApplication : Application
    {
        /// <summary>
        /// Merges the resource dictionary at the application-relative URI into the application's
        /// resources; with replaceExisting, a dictionary merged before from the same URI is removed
        /// first.
        /// </summary>
        public void RegisterResource(string uri, bool replaceExisting)
        {
            var source = new Uri(uri, UriKind.Relative);
            if (replaceExisting)
            {
                foreach (var old in Resources.MergedDictionaries.Where(x => x.Source == source).ToList())
                {
                    Resources.MergedDictionaries.Remove(old);
                }
            }

            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
        }
    }
}
