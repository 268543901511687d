using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace Dorleria.NetExam.Infrastructure.Sqlite
{
    /// <summary>
    /// Opens the user database through System.Data.SQLite.
    /// </summary>
    public class SqliteDatabaseConnectionFactory : IDbConnectionFactory
    {
        static SqliteDatabaseConnectionFactory()
        {
            SQLiteFunction.RegisterFunction(typeof(UpperFunction));
        }

        /// <summary>
        /// GUIDs are kept as text: Entity Framework sends the GUIDs of its queries as text
        /// parameters, which never equal GUIDs kept as blobs, SQLite's default.
        /// </summary>
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new SQLiteConnection(new SQLiteConnectionStringBuilder(nameOrConnectionString) { BinaryGUID = false }.ConnectionString);
        }

        /// <summary>
        /// SQLite's own upper() changes Latin letters only, while the services compare names
        /// upper-cased in the database with texts upper-cased in .NET, Cyrillic ones included; this
        /// upper() is the one .NET applies.
        /// </summary>
        [SQLiteFunction(Name = "upper", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class UpperFunction : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return args[0] is string text ? text.ToUpper() : args[0];
            }
        }
    }

    /// <summary>
    /// Registers the SQLite provider with Entity Framework in code; EF finds this configuration
    /// in the assembly of the context, as .NET reads no app.config for it.
    /// </summary>
    public class SqliteDbConfiguration : DbConfiguration
    {
        public SqliteDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite",
                (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }
}
