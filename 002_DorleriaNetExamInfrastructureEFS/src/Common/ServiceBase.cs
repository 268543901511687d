/*
 * Base for services that forward each call to a repository and keep the unit of work they were
 * built with; ServiceFactory hands both the same unit of work. Reads, writes and counts go to the
 * repository, and the service is itself an IQueryable. Enumerating it runs through SelectAll,
 * while its ElementType, Expression and Provider come straight from the repository. The Guid-keyed
 * subclass only passes its arguments on, and DebuggerStepThrough makes the debugger step over
 * these members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    [DebuggerStepThrough]
    public abstract class ServiceBase<TRepository, TEntity> : ServiceBase<TRepository, TEntity, Guid>, IService<TRepository, TEntity>
        where TRepository : class, IRepository<TEntity>
        where TEntity : class, IEntity
    {
        public ServiceBase(TRepository repository, IUnitOfWork unitOfWork)
            : base(repository, unitOfWork)
        {
        }
    }

    /// <summary>
    /// Service base that dorlerias to its repository; the repository and service passed in are
    /// expected to share the same unit of work.
    /// </summary>
    [DebuggerStepThrough]
    public abstract class ServiceBase<TRepository, TEntity, TKey> : IService<TRepository, TEntity, TKey>
        where TRepository : class, IRepository<TEntity, TKey>
        where TEntity : class, IEntity<TKey>
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so a service stays bound to one
        /// repository and one unit of work for its whole life.
        /// </summary>
        private readonly TRepository m_repository;
        private readonly IUnitOfWork m_unitOfWork;

        public ServiceBase(TRepository repository, IUnitOfWork unitOfWork)
        {
            m_repository = repository;
            m_unitOfWork = unitOfWork;

            // Writes the runtime subclass name, not ServiceBase, to the trace listeners on every
            // construction.
            System.Diagnostics.Trace.WriteLine(GetType().Name);
        }

        public TRepository Repository => m_repository;

        public IUnitOfWork UnitOfWork => m_unitOfWork;

        public virtual void DeleteAll(IEnumerable<TEntity> entities, bool saveAutomatically = true)
        {
            Repository.DeleteAll(entities, saveAutomatically);
        }

        public virtual bool Exists(TKey id)
        {
            return Repository.Exists(id);
        }

        /// <summary>
        /// Unlike Get, this turns a null result from the repository into an
        /// InvalidOperationException, so callers always receive a non-null entity.
        /// </summary>
        public TEntity Single(TKey id)
        {
            var entity = m_repository.Get(id);
            if (entity == null) throw new InvalidOperationException();

            return entity;
        }

        public TEntity Get(TKey id)
        {
            return m_repository.Get(id);
        }

        /// <summary>
        /// Overriding this also changes Count and the service's own enumeration, since both call
        /// it.
        /// </summary>
        public virtual IQueryable<TEntity> SelectAll()
        {
            return Repository.SelectAll();
        }

        public virtual int Count()
        {
            return SelectAll().Count();
        }

        /// <summary>
        /// saveAutomatically is passed through unchanged; the service itself does no saving in any
        /// write method.
        /// </summary>
        public virtual TKey Insert(TEntity entity, bool saveAutomatically = true)
        {
            return Repository.Insert(entity, saveAutomatically);
        }

        public virtual void BatchInsert(IEnumerable<TEntity> entity, bool saveAutomatically = true)
        {
            Repository.BatchInsert(entity, saveAutomatically);
        }

        public virtual void Delete(TKey id, bool saveAutomatically = true)
        {
            Repository.Delete(id, saveAutomatically);
        }

        public virtual void Delete(TEntity entity, bool saveAutomatically = true)
        {
            Repository.Delete(entity, saveAutomatically);
        }

        /// <summary>
        /// Enumeration goes through SelectAll, so an overridden filter applies here. LINQ operators
        /// composed on the service use the repository's Expression and Provider below instead, so
        /// they do not pass through SelectAll.
        /// </summary>
        IEnumerator<TEntity> IEnumerable<TEntity>.GetEnumerator()
        {
            return SelectAll().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return SelectAll().GetEnumerator();
        }

        Type IQueryable.ElementType => Repository.ElementType;

        Expression IQueryable.Expression => Repository.Expression;

        IQueryProvider IQueryable.Provider => Repository.Provider;
    }
}
