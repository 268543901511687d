/*
 * Provides a generic repository over one entity set, which the constructor fetches from the unit
 * of work's Database. Each write method changes the set first. It calls Database.SaveChanges only
 * when saveAutomatically is true, so callers can queue several changes and save once. The class
 * also implements IQueryable by forwarding to the set, so LINQ written against a repository runs
 * through the set's own provider. The one-parameter subclass fixes the key type to Guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Dorleria.Toolkit.Extensions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
	/// <summary>
	/// Базовый класс репозитриев
	/// </summary>
	public abstract class RepositoryBase<TEntity> : RepositoryBase<TEntity, Guid>, IRepository<TEntity>
		where TEntity : class, IEntity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="unitOfWork">Объект UnitOfWork</param>
		protected RepositoryBase(IUnitOfWork unitOfWork)
			: base(unitOfWork)
		{
		}
	}

    public abstract class RepositoryBase<TEntity, TKey> : IRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        private readonly IUnitOfWork m_unitOfWork;
        private readonly IDbSet<TEntity, TKey> m_dataset;

        protected RepositoryBase(IUnitOfWork unitOfWork)
        {
            m_unitOfWork = unitOfWork;
            m_dataset = unitOfWork.Database.GetDbSet<TEntity, TKey>();

            // Writes the runtime type name to the trace listeners on each construction; that is
            // the derived repository's name, not RepositoryBase.
            System.Diagnostics.Trace.WriteLine(GetType().Name);
        }

        public IDatabase Database => m_unitOfWork.Database;

        public IUnitOfWork UnitOfWork => m_unitOfWork;

        public virtual IQueryable<TEntity> SelectAll()
        {
            return m_dataset;
        }

        public TKey Insert(TEntity entity, bool saveAutomatically = true)
        {
            var result = m_dataset.Add(entity);
            if (saveAutomatically)
            {
                Database.SaveChanges();
            }

            // When saveAutomatically is false nothing is written, so the returned Id is whatever
            // the object returned by Add held before any save.
            return result.Id;
        }

        public virtual void BatchInsert(IEnumerable<TEntity> entities, bool saveAutomatically = true)
        {
            foreach (var entity in entities)
            {
                m_dataset.Add(entity);
            }

            if (saveAutomatically)
            {
                Database.SaveChanges();
            }
        }

        public void Update(TEntity entity, bool saveAutomatically = true)
        {
            // Attach comes before MarkAsModified so the entity belongs to the set by the time it
            // is flagged.
            m_dataset.Attach(entity);
            Database.MarkAsModified<TEntity, TKey>(entity);

            if (saveAutomatically)
            {
                Database.SaveChanges();
            }
        }

        public TKey Delete(TEntity entity, bool saveAutomatically = true)
        {
            entity = m_dataset.Remove(entity);
            if (saveAutomatically)
            {
                this.Database.SaveChanges();
            }

            return entity.Id;
        }

        public virtual void DeleteAll(IEnumerable<TEntity> entities, bool saveAutomatically = true)
        {
            // Copying to a list enumerates the input exactly once, before any Remove call changes
            // the set it may have been queried from.
            var entitiesCollection = entities.ToList();
            foreach (var entity in entitiesCollection)
            {
                m_dataset.Remove(entity);
            }

            if (saveAutomatically)
            {
                this.Database.SaveChanges();
            }
        }

        public TKey Delete(TKey id, bool saveAutomatically = true)
        {
            // Looks the entity up by key and hands it to Delete(entity); default(TKey) is passed
            // to Return as the fallback value.
            return m_dataset.Find(id).Return(x => Delete(x, saveAutomatically), default(TKey));
        }

        public TEntity Get(TKey key)
        {
            return m_dataset.Find(key);
        }

        public void Upsert(TEntity entity, bool saveAutomatically = true)
        {
            m_dataset.AddOrUpdate(x => x.Id, entity);

            if (saveAutomatically)
            {
                Database.SaveChanges();
            }
        }

        public bool Exists(TEntity entity)
        {
            // Checks by the entity's Id through Exists(TKey), with false passed to Return as the
            // fallback.
            return entity.Return(x => Exists(x.Id), false);
        }

        public bool Exists(TKey key)
        {
            return m_dataset.Find(key) != null;
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return SelectAll().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return SelectAll().GetEnumerator();
        }

        /// <summary>
        /// These explicit members forward to the set, so query operators applied to the repository
        /// build expressions that the set's provider executes.
        /// </summary>
        Type IQueryable.ElementType => m_dataset.ElementType;

        Expression IQueryable.Expression => m_dataset.Expression;

        IQueryProvider IQueryable.Provider => m_dataset.Provider;
    }
}
