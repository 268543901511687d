// Stand-in for SQL Server Compact's System.Data.SqlServerCe (a Windows-only engine that no registry serves): a command handed on to SQLite.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A SQLite command that belongs to a SqlCeConnection and runs in its SqlCeTransaction.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SQLiteCommand m_command;
        private SqlCeConnection m_connection;
        private SqlCeTransaction m_transaction;

        /// <summary>
        /// The only constructor is internal, so a command comes only from
        /// SqlCeConnection.CreateCommand, unlike SQL Server Compact, whose SqlCeCommand also has
        /// public constructors.
        /// </summary>
        internal SqlCeCommand(SqlCeConnection connection, SQLiteCommand command)
        {
            m_connection = connection;
            m_command = command;
        }

        public override string CommandText
        {
            get => m_command.CommandText;
            set => m_command.CommandText = value;
        }

        public override int CommandTimeout
        {
            get => m_command.CommandTimeout;
            set => m_command.CommandTimeout = value;
        }

        public override CommandType CommandType
        {
            get => m_command.CommandType;
            set => m_command.CommandType = value;
        }

        public override bool DesignTimeVisible
        {
            get => m_command.DesignTimeVisible;
            set => m_command.DesignTimeVisible = value;
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get => m_command.UpdatedRowSource;
            set => m_command.UpdatedRowSource = value;
        }

        /// <summary>
        /// A command is bound to the connection that created it.
        /// </summary>
        protected override DbConnection DbConnection
        {
            get => m_connection;
            // Setting the connection throws in this stub, unlike SQL Server Compact, whose command
            // takes the connection it is given.
            set => throw new NotSupportedException();
        }

        protected override DbParameterCollection DbParameterCollection => m_command.Parameters;

        protected override DbTransaction DbTransaction
        {
            get => m_transaction;
            set
            {
                m_transaction = (SqlCeTransaction)value;
                m_command.Transaction = m_transaction?.Transaction;
            }
        }

        public override void Cancel()
        {
            m_command.Cancel();
        }

        public override int ExecuteNonQuery()
        {
            return m_command.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return m_command.ExecuteScalar();
        }

        public override void Prepare()
        {
            m_command.Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            return m_command.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return m_command.ExecuteReader(behavior);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_command.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
