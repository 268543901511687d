// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): null-safe call helpers.
using System;

namespace Dorleria.Toolkit.Extensions
{
    public static class NullObject
    {
        /// <summary>
        /// Runs the action on a non-null source; returns the source either way.
        /// </summary>
        public static T Do<T>(this T source, Action<T> action)
        {
            if (source != null)
            {
                action(source);
            }

            return source;
        }

        /// <summary>
        /// The selector's result for a non-null source, else the failure value.
        /// </summary>
        public static TOut Return<TIn, TOut>(this TIn source, Func<TIn, TOut> selector, TOut failure)
        {
            return source != null ? selector(source) : failure;
        }

        public static TOut Return<TIn, TOut>(this TIn source, Func<TIn, TOut> selector)
        {
            return Return(source, selector, default(TOut));
        }

        /// <summary>
        /// Null-propagating member access: null in, null out.
        /// </summary>
        public static TOut With<TIn, TOut>(this TIn source, Func<TIn, TOut> selector)
            where TOut : class
        {
            return source != null ? selector(source) : null;
        }
    }
}
