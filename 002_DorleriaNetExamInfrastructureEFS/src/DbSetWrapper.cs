/*
 * Adapts an Entity Framework set to the program's IDbSet<TEntity, TKey> by forwarding each call to
 * the wrapped set. Its IQueryable members hand out the wrapped set's element type, expression and
 * provider, so LINQ written against the wrapper is translated and run by EF. UpdateEntireSet swaps
 * the wrapped set. Database calls it after recreating its context, so one wrapper keeps working
 * across a rollback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.Toolkit.Extensions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    internal class DbSetWrapper<TEntity, TKey> : IDbSet<TEntity, TKey>, IDbSetWrapper
        where TEntity : class, IEntity<TKey>
    {
        /// <summary>
        /// Not readonly because UpdateEntireSet replaces it; each member reads it at call time, so
        /// calls made after a swap go to the new context.
        /// </summary>
        private IDbSet<TEntity> m_dbSet;

        public DbSetWrapper(DbSet<TEntity> dbSet)
        {
            m_dbSet = dbSet;
        }

        #region IDbSet<TEntity, TKey> Members
        public ObservableCollection<TEntity> Local { get { return m_dbSet.Local; } }

        public TEntity Add(TEntity entity)
        {
            return m_dbSet.Add(entity);
        }

        public TEntity Attach(TEntity entity)
        {
            return m_dbSet.Attach(entity);
        }

        public TEntity Create()
        {
            return m_dbSet.Create();
        }

        public TDerivedEntity Create<TDerivedEntity>()
            where TDerivedEntity : class, TEntity
        {
            return m_dbSet.Create<TDerivedEntity>();
        }

        /// <summary>
        /// The key is passed as one value, so this form fits single-column keys; Find checks
        /// entities the context already tracks before querying the database.
        /// </summary>
        public TEntity Find(TKey key)
        {
            return m_dbSet.Find(key);
        }

        public TEntity Remove(TEntity entity)
        {
            return m_dbSet.Remove(entity);
        }
        #endregion

        #region IQueryable<TEntity> Members

        public IQueryable<TEntity> Include<TProperty>(Expression<Func<TEntity, TProperty>> selector)
        {
            return m_dbSet.Include(selector);
        }
        #endregion

        /// <summary>
        /// The Migrations AddOrUpdate matches each entity on its primary key, updating existing
        /// rows and adding the rest.
        /// </summary>
        public void AddOrUpdate(params TEntity[] entities)
        {
            m_dbSet.AddOrUpdate(entities);
        }

        /// <summary>
        /// Matches existing rows on the properties chosen by idSelector instead of on the primary
        /// key.
        /// </summary>
        public void AddOrUpdate(Expression<Func<TEntity, Object>> idSelector, params TEntity[] entities)
        {
            m_dbSet.AddOrUpdate(idSelector, entities);
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return m_dbSet.Return(x => x.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_dbSet.Return(x => x.GetEnumerator() as IEnumerator);
        }

        public Type ElementType
        {
            get { return m_dbSet.Return(x => x.ElementType); }
        }

        public Expression Expression
        {
            get { return m_dbSet.Return(x => x.Expression); }
        }

        public IQueryProvider Provider
        {
            get { return m_dbSet.Return(x => x.Provider); }
        }

        /// <summary>
        /// Called by Database after it recreates its context; queries built before this call keep
        /// the old set's expression.
        /// </summary>
        public void UpdateEntireSet(Context context)
        {
            m_dbSet = context.Set<TEntity>();
        }
    }
}
