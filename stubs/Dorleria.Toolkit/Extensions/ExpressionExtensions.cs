// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): member names from lambdas.
using System;
using System.Linq.Expressions;

namespace Dorleria.Toolkit.Extensions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The name of the member in x => x.Member; a boxing or nullable conversion around it is
        /// looked through.
        /// </summary>
        public static string GetName<TSource, T>(this Expression<Func<TSource, T>> expression)
        {
            return MemberName(expression);
        }

        internal static string MemberName(LambdaExpression expression)
        {
            var body = expression.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            return ((MemberExpression)body).Member.Name;
        }
    }
}
