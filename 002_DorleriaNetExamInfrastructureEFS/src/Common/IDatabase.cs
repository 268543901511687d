/*
 * Contract for the data store behind repositories: typed sets per entity and key, explicit
 * modified marking, save and rollback, the Context, and a raw ADO.NET connection.
 */
using System.Data;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public interface IDatabase
    {
        bool AutoDetectChangesEnabled { get; set; }

        IDbSet<TEntity, TKey> GetDbSet<TEntity, TKey>() where TEntity : class, IEntity<TKey>;

        void MarkAsModified<TEntity, TKey>(TEntity entity) where TEntity : class, IEntity<TKey>;

        void SaveChanges();

        void RollbackChanges();

        Context Context { get; }

        IDbConnection GetConnection();
    }
}
