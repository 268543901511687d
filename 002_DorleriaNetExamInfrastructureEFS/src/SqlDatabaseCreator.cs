/*
 * A static hook through which Context's model building creates the database when it is missing;
 * CurrentCreator must be assigned first.
 */
using System.Data.Common;
using System.Data.Entity.Infrastructure;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    public class SqlDatabaseCreator
    {
        public static IDbCreator CurrentCreator { get; set; }

        public static void CreateIfNotExistDatabase(DbConnection connection, DbModel model)
        {
            CurrentCreator.CreateDatabaseIfNotExist(connection, model);
        }
    }
}
