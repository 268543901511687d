/*
 * A static hook through which Context turns a connection string into a connection; CurrentFactory
 * must be assigned before any Context is built from a string.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Infrastructure;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    public class SqlDatabaseConnectionFactory
    {
        public static IDbConnectionFactory CurrentFactory { get; set; }

        public static DbConnection CreateDbConnection(String connectionString)
        {
            return CurrentFactory.CreateConnection(connectionString);
        }
    }
}
