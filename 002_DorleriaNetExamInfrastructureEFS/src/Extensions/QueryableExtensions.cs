/*
 * Include overloads that eager-load a navigation. They use an IDbSet's own Include when the query
 * is one, and Entity Framework's Include otherwise.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;

public static class QueryableExtensions
{
    public static IQueryable<TEntity> Include<TEntity, TKey, TProperty>(this IQueryable<TEntity> queryable,
        Expression<Func<TEntity, TProperty>> selector)
        where TEntity : class, IEntity<TKey>
    {
        if (queryable is IDbSet<TEntity, TKey> repository) return repository.Include(selector);
        return System.Data.Entity.QueryableExtensions.Include(queryable, selector);
    }

    /// <summary>
    /// TKey appears only in a constraint, so C# cannot infer it. This overload fixes TKey to Guid
    /// so that calls like query.Include(t =&gt; t.Questions) compile; int-keyed entities need the
    /// three-type-argument form.
    /// </summary>
    public static IQueryable<TEntity> Include<TEntity, TProperty>(this IQueryable<TEntity> queryable,
        Expression<Func<TEntity, TProperty>> selector) where TEntity : class, IEntity<Guid> =>
        Include<TEntity, Guid, TProperty>(queryable, selector);
}
