// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): sequence helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorleria.Toolkit.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The items, the first of each set the comparison calls equal kept, in order.
        /// </summary>
        public static IEnumerable<T> LambdaDistinct<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
        {
            var kept = new List<T>();
            foreach (var item in source)
            {
                if (!kept.Any(x => equals(x, item)))
                {
                    kept.Add(item);
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Runs the query once and keeps its results in a list a view can bind to.
        /// </summary>
        public static List<T> Wrap<T>(this IQueryable<T> query)
        {
            return query.ToList();
        }
    }
}
