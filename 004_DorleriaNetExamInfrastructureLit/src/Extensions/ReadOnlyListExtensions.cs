using System.Collections.Generic;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Extensions;

public static class ReadOnlyListExtensions
{
    /// <summary>
    /// Position of the first element equal to item, or -1.
    /// </summary>
    public static int IndexOf<T>(this IReadOnlyList<T> list, T item)
    {
        var comparer = EqualityComparer<T>.Default;
        for (var i = 0; i < list.Count; i++)
        {
            if (comparer.Equals(list[i], item))
                return i;
        }

        return -1;
    }
}
