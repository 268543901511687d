/*
 * Typed set contract that mirrors the Entity Framework DbSet members for one entity and key type,
 * with Find taking the typed key instead of a key array. Because it is an IQueryable, LINQ can
 * query it directly, and both AddOrUpdate overloads take their entities as params.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public interface IDbSet<TEntity, TKey> : IQueryable<TEntity> where TEntity : class, IEntity<TKey>
    {
        ObservableCollection<TEntity> Local { get; }

        TEntity Add(TEntity entity);

        TEntity Attach(TEntity entity);

        TEntity Create();

        TDerivedEntity Create<TDerivedEntity>() where TDerivedEntity : class, TEntity;

        TEntity Find(TKey key);

        TEntity Remove(TEntity entity);

        IQueryable<TEntity> Include<TProperty>(Expression<Func<TEntity, TProperty>> selector);

        void AddOrUpdate(params TEntity[] entities);

        void AddOrUpdate(Expression<Func<TEntity, object>> idSelector, params TEntity[] entities);
    }
}
