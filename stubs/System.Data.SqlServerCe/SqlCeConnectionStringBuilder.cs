// Stand-in for SQL Server Compact's System.Data.SqlServerCe (a Windows-only engine that no registry serves): its connection strings.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        private const string LocaleIdentifierKey = "Locale Identifier";

        public SqlCeConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public int LocaleIdentifier
        {
            get => TryGetValue(LocaleIdentifierKey, out var value) ? Convert.ToInt32(value) : 0;
            set => this[LocaleIdentifierKey] = value;
        }

        /// <summary>
        /// The SQLite connection string for the same file. SQL CE's other settings have no SQLite
        /// counterpart; the file must exist, as SQL CE requires. GUIDs are kept as text, as in the user
        /// database.
        /// </summary>
        internal string ToSQLiteConnectionString()
        {
            return new SQLiteConnectionStringBuilder { DataSource = (string)this["Data Source"], FailIfMissing = true, BinaryGUID = false }.ConnectionString;
        }
    }
}
