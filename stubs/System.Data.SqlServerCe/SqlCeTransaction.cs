// Stand-in for SQL Server Compact's System.Data.SqlServerCe (a Windows-only engine that no registry serves): a transaction handed on to SQLite.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection m_connection;

        internal SqlCeTransaction(SqlCeConnection connection, SQLiteTransaction transaction)
        {
            m_connection = connection;
            Transaction = transaction;
        }

        internal SQLiteTransaction Transaction { get; }

        public override IsolationLevel IsolationLevel => Transaction.IsolationLevel;

        protected override DbConnection DbConnection => m_connection;

        public override void Commit()
        {
            // There is no Commit overload that takes a CommitMode, unlike SQL Server Compact's
            // SqlCeTransaction.
            Transaction.Commit();
        }

        public override void Rollback()
        {
            Transaction.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Transaction.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
