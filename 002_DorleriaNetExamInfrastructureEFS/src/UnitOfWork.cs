/*
 * Ties one Database to an optional database transaction. StartTransaction begins a transaction on
 * the current context's connection. CommitTransaction saves tracked changes and then commits.
 * RollbackTransaction rolls back and discards tracked changes by replacing the context. Only one
 * transaction may be open at a time, and without one CommitTransaction only saves.
 */
using System;
using System.Data.Entity;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    public class UnitOfWork : IUnitOfWork
    {
        private DbContextTransaction m_transaction;
        private bool m_disposed;

        private readonly Database m_database;

        public UnitOfWork(String connectionString)
        {
            m_database = new Database(connectionString);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The transaction is disposed before the database because it runs on that database's
        /// context connection.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_transaction?.Dispose();
                    m_database?.Dispose();
                }
                m_disposed = true;
            }
        }

        public IDatabase Database
        {
            get { return m_database; }
        }

        public void StartTransaction()
        {
            if (m_transaction != null)
                throw new InvalidOperationException("Transaction already started on this UnitOfWork.");

            m_transaction = m_database.Context.Database.BeginTransaction();
        }

        public void CommitTransaction()
        {
            // Saving comes first, so if it throws the transaction stays open and the caller can
            // still call RollbackTransaction.
            m_database.SaveChanges();

            if (m_transaction == null) return;

            m_transaction.Commit();
            m_transaction.Dispose();
            m_transaction = null;
        }

        public void RollbackTransaction()
        {
            try
            {
                // The finally block clears the transaction and resets the context even if Rollback
                // throws, so a later StartTransaction is not refused.
                m_transaction?.Rollback();
            }
            finally
            {
                m_transaction?.Dispose();
                m_transaction = null;

                m_database.RollbackChanges();
            }
        }
    }
}
