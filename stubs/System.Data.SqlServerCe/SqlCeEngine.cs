// Stand-in for SQL Server Compact's System.Data.SqlServerCe (a Windows-only engine that no registry serves): file maintenance handed on to SQLite.
namespace System.Data.SqlServerCe
{
    public enum RepairOption
    {
        RecoverCorruptedRows = 1
    }

    /// <summary>
    /// Checks, repairs and upgrades the database file that the connection string names.
    /// </summary>
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string m_connectionString;

        public SqlCeEngine(string connectionString)
        {
            m_connectionString = connectionString;
        }

        /// <summary>
        /// True when SQLite's integrity check finds the file sound.
        /// </summary>
        public bool Verify()
        {
            return (string)Execute("PRAGMA integrity_check") == "ok";
        }

        /// <summary>
        /// SQLite's repair: every index is rebuilt from the rows of its table, in place, so the file
        /// stays where it is.
        /// </summary>
        public void Repair(string connectionString, RepairOption options)
        {
            Execute("REINDEX");
        }

        /// <summary>
        /// Rewrites the file in the current format of the engine.
        /// </summary>
        public void Upgrade()
        {
            Execute("VACUUM");
        }

        public void Dispose()
        {
        }

        private object Execute(string sql)
        {
            using (var connection = new SqlCeConnection(m_connectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }
    }
}
