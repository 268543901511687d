/*
 * Service contract that ServiceBase fills by forwarding to its repository. It has the repository's
 * reads and writes except update, upsert and Exists by entity, and it adds Count and Single, which
 * ServiceBase makes throw when the entity is missing. The empty IService marker lets
 * ServiceFactory store every service behind one delegate type, and the shorter generic forms fix
 * the key to Guid and then the repository to IRepository<TEntity>.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public interface IService<out TRepository, TEntity, TKey> : IService, IQueryable<TEntity>
        where TRepository : IRepository<TEntity, TKey>
        where TEntity : class, IEntity<TKey>
    {
        IUnitOfWork UnitOfWork { get; }
        TRepository Repository { get; }

        IQueryable<TEntity> SelectAll();

        TEntity Get(TKey id);
        TEntity Single(TKey id);
        int Count();

        TKey Insert(TEntity entity, bool saveAutomatically = true);
        void BatchInsert(IEnumerable<TEntity> entity, bool saveAutomatically = true);
        
        void Delete(TKey id, bool saveAutomatically = true);
        void Delete(TEntity entity, bool saveAutomatically = true);
        void DeleteAll(IEnumerable<TEntity> entities, bool saveAutomatically = true);

        bool Exists(TKey id);
    }

    /// <summary>
    /// Marker of every service, whatever its entity.
    /// </summary>
    public interface IService
    {
    }

    public interface IService<out TRepository, TEntity> : IService<TRepository, TEntity, Guid>
        where TRepository : IRepository<TEntity>
        where TEntity : class, IEntity
    {
    }

    public interface IService<TEntity> : IService<IRepository<TEntity>, TEntity>
        where TEntity : class, IEntity
    {
    }
}
