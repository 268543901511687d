// Stand-in for SQL Server Compact's System.Data.SqlServerCe (a Windows-only engine that no registry serves): a file of another format.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The file is not a database of the format this engine reads.
    /// </summary>
    public class SqlCeInvalidDatabaseFormatException : DbException
    {
        public SqlCeInvalidDatabaseFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
