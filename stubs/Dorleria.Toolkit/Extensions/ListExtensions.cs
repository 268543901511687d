// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): list helpers.
using System.Collections.Generic;

namespace Dorleria.Toolkit.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Adds the item unless the list already holds it; true when it was added.
        /// </summary>
        public static bool AddIfUnique<T>(this IList<T> list, T item)
        {
            if (list.Contains(item))
            {
                return false;
            }

            list.Add(item);
            return true;
        }
    }
}
