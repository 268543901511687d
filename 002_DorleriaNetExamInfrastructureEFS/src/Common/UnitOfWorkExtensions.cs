/*
 * Helpers that combine units of work and commit a service's transaction.
 */
using System;
using Dorleria.Toolkit.Extensions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public static class UnitOfWorkExtensions
    {
        /// <summary>
        /// Only a root that is not already an IAggregatedUnitOfWork gets wrapped. A.Join(B) wraps A
        /// and attaches B, and calling Join(C) on that result attaches C to the same aggregate;
        /// joining one plain root twice makes two separate aggregates.
        /// </summary>
        public static IAggregatedUnitOfWork Join(this IUnitOfWork root, IUnitOfWork additional)
        {
            if (root == null) throw new ArgumentNullException("root");
            if (additional == null) throw new ArgumentNullException("additional");

            if (!(root is IAggregatedUnitOfWork))
            {
                root = new AggregatedUnitOfWork(root);
            }

            var agg = root as IAggregatedUnitOfWork;
            agg.Attach(additional);

            return agg;
        }

        public static void SaveChanges<TRepository, TEntity, TKey>(this IService<TRepository, TEntity, TKey> service)
            where TRepository : IRepository<TEntity, TKey>
            where TEntity : class, IEntity<TKey>
        {
            // Commits through the unit of work's CommitTransaction, not IDatabase.SaveChanges.
            service.With(x => x.UnitOfWork).Do(x => x.CommitTransaction());
        }
    }
}
