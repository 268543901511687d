// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): property names from
// lambdas.
using System;
using System.Linq.Expressions;

namespace Dorleria.Toolkit.Extensions
{
    public static class Property
    {
        /// <summary>
        /// The name of the member in () => Member, looking through a boxing conversion.
        /// </summary>
        public static string GetName<T>(Expression<Func<T>> selector)
        {
            return ExpressionExtensions.MemberName(selector);
        }

        public static string GetName(Expression<Func<object>> selector)
        {
            return ExpressionExtensions.MemberName(selector);
        }
    }
}
