// Stand-in for SQL Server Compact's System.Data.SqlServerCe (a Windows-only engine that no registry serves): a connection handed on to SQLite.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to the database file that the SQL CE connection string names, opened through
    /// SQLite.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private readonly SQLiteConnection m_connection = new SQLiteConnection();
        private string m_connectionString;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get => m_connectionString;
            set
            {
                m_connectionString = value;
                m_connection.ConnectionString = new SqlCeConnectionStringBuilder(value).ToSQLiteConnectionString();
            }
        }

        public override string Database => m_connection.Database;

        public override string DataSource => m_connection.DataSource;

        public override string ServerVersion => m_connection.ServerVersion;

        public override ConnectionState State => m_connection.State;

        public override void ChangeDatabase(string databaseName)
        {
            m_connection.ChangeDatabase(databaseName);
        }

        public override void Close()
        {
            m_connection.Close();
        }

        /// <summary>
        /// SQLite reads the file only when it is first asked for data, so the schema is read here:
        /// a file that is no database of this engine fails at once, as SQL CE fails on a file of
        /// another format.
        /// </summary>
        public override void Open()
        {
            m_connection.Open();
            try
            {
                using (var command = new SQLiteCommand("PRAGMA schema_version", m_connection))
                {
                    command.ExecuteScalar();
                }
            }
            catch (SQLiteException ex) when (ex.ResultCode == SQLiteErrorCode.NotADb)
            {
                m_connection.Close();
                throw new SqlCeInvalidDatabaseFormatException(ex.Message, ex);
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, m_connection.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand(this, m_connection.CreateCommand());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_connection.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
