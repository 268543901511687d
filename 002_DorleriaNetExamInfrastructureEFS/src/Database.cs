/*
 * Holds one Context for a connection string and hands out set wrappers over it. Each wrapper
 * returned by GetDbSet is tracked through a weak reference. When InitializeContext replaces the
 * context, on construction and again on RollbackChanges, every wrapper still alive is pointed at
 * the new context's set, so callers can keep using it. SaveChanges pushes tracked changes through
 * the current context, and Dispose releases that context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Extensions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    internal sealed class Database : IDatabase
    {
        private readonly string m_connectionString;
        private Context m_context;
        private bool m_isDisposed;


        public bool AutoDetectChangesEnabled
        {
            get
            {
                return m_context.AutoDetectChangesEnabled;
            }
            set
            {
                m_context.AutoDetectChangesEnabled = value;
            }
        }

        /// <summary>
        /// Weak references let wrappers that callers have dropped be collected, and dead entries
        /// are pruned on each context reset; field initializers run before the constructor body, so
        /// this list already exists when the constructor calls InitializeContext.
        /// </summary>
        private readonly List<Dorleria.Toolkit.WeakReference<IDbSetWrapper>> m_wrappers = new List<Dorleria.Toolkit.WeakReference<IDbSetWrapper>>();


        public Database(string connectionString)
        {
            m_connectionString = connectionString;
            InitializeContext();
        }

        /// <summary>
        /// Disposes any previous context, creates a fresh one with no tracked changes, then rebinds
        /// the live wrappers; without that rebinding they would keep querying the discarded
        /// context.
        /// </summary>
        private void InitializeContext()
        {
            m_context.Do(x => x.Dispose());
            m_context = new Context(m_connectionString);
            m_wrappers.RemoveAll(x => !x.IsAlive);
            m_wrappers.ForEach(x => x.Target.UpdateEntireSet(m_context));
        }

        public IDbSet<TEntity, TKey> GetDbSet<TEntity, TKey>()
            where TEntity : class, IEntity<TKey>
        {
            var wrapper = new DbSetWrapper<TEntity, TKey>(m_context.Set<TEntity>());
            m_wrappers.Add(wrapper);
            return wrapper;
        }

        public void MarkAsModified<TEntity, TKey>(TEntity entity)
            where TEntity : class, IEntity<TKey> {
                            // Entry attaches a detached entity, and setting Modified makes the
                            // next save update all of its mapped properties, not only the ones
                            // that changed.
                            m_context.Entry<TEntity>(entity).State = EntityState.Modified;
        }

        // Responsible for saving changes to database.
        public void SaveChanges() {
            // Wait wraps a failed save in an AggregateException, so that is the type logged and
            // rethrown.
            try {
                // Exceptions are written to the trace and rethrown, so callers such as
                // CommitTransaction stop and can roll back.
                m_context.SaveChangesAsync().Wait();
            }
            catch (Exception ex) {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        // Responsible for reverting changes to database.
        public void RollbackChanges()
        {
            // A little bit hacky, but it will work.
            InitializeContext();
        }

        /// <summary>
        /// The connection belongs to the current context, so after RollbackChanges this returns a
        /// different connection object.
        /// </summary>
        public IDbConnection GetConnection()
        {
            return m_context.Database.Connection;
        }

        // Temporal decision.
        public Context Context
        {
            get
            {
                return m_context;
            }
        }

        ~Database()
        {
            Dispose(false);
        }
        /// <summary>
        /// m_isDisposed stops a second Dispose from disposing the context again; the finalizer
        /// passes false and leaves m_context alone, since that object may already have been
        /// finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    m_context.Dispose();
                }
            }
            m_isDisposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
