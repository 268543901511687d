/*
 * Repository contract over one entity and key type. Reads go through SelectAll, Get and Exists;
 * inserts, updates, upserts and deletes each take a saveAutomatically flag that defaults to true.
 * The repository is itself an IQueryable and exposes the IUnitOfWork and IDatabase it works
 * against; the one-parameter form fixes the key to Guid for IEntity types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public interface IRepository<TEntity, TKey> : IQueryable<TEntity> 
        where TEntity : IEntity<TKey>
    {
        IQueryable<TEntity> SelectAll();
        
        TKey Insert(TEntity entity, bool saveAutomatically = true);
        void BatchInsert(IEnumerable<TEntity> entity, bool saveAutomatically = true);

        TEntity Get(TKey id);

        void Update(TEntity entity, bool saveAutomatically = true);

        TKey Delete(TKey entity, bool saveAutomatically = true);
        TKey Delete(TEntity entity, bool saveAutomatically = true);
        void DeleteAll(IEnumerable<TEntity> entities, bool saveAutomatically = true);

        void Upsert(TEntity entity, bool saveAutomatically = true);

        bool Exists(TEntity entity);
        bool Exists(TKey entity);
        
        IUnitOfWork UnitOfWork { get; }
        IDatabase Database { get; }
    }

    public interface IRepository<TEntity> : IRepository<TEntity, Guid>
        where TEntity : IEntity
    {
    }
}
