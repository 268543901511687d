/*
 * Turns the store model of an Entity Framework model into SQLite CREATE TABLE statements.
 * CreateDatabaseIfNotExist counts the existing tables and, when there are none, runs one statement
 * per entity set in a single transaction. CreateTableSql builds each statement from the set's
 * columns, key and incoming constraints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared;

namespace Dorleria.NetExam.Infrastructure.Sqlite
{
    /// <summary>
    /// Builds the tables, keys and foreign keys of the model in a SQLite database that has no
    /// tables yet; a database that has tables is left as it is.
    /// </summary>
    public class SqliteDatabaseCreatorWrapper : IDbCreator
    {
        public void CreateDatabaseIfNotExist(DbConnection connection, DbModel model)
        {
            // The connection is closed in finally only when this method opened it, so a caller's
            // open connection stays open.
            var wasOpen = connection.State == ConnectionState.Open;
            if (!wasOpen)
            {
                connection.Open();
            }

            try
            {
                // Any table, even one outside the model, counts as an existing database and skips
                // creation.
                if (Convert.ToInt64(Execute(connection, null, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'")) > 0)
                {
                    return;
                }

                var container = model.StoreModel.Container;
                // If a CREATE fails, Commit is skipped and disposing the uncommitted transaction
                // rolls it back, so no partial schema is left.
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var entitySet in container.EntitySets)
                    {
                        Execute(connection, transaction, CreateTableSql(entitySet, container));
                    }

                    transaction.Commit();
                }
            }
            finally
            {
                if (!wasOpen)
                {
                    connection.Close();
                }
            }
        }

        private static object Execute(DbConnection connection, DbTransaction transaction, string sql)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        private static string TableName(EntitySet entitySet)
        {
            // The store table name when the set maps to one, else the set's own name.
            return entitySet.Table ?? entitySet.Name;
        }

        private static string ColumnList(IEnumerable<EdmProperty> properties)
        {
            return string.Join(", ", properties.Select(x => "[" + x.Name + "]"));
        }

        private static string CreateTableSql(EntitySet entitySet, EntityContainer container)
        {
            var entityType = entitySet.ElementType;
            var keys = entityType.KeyProperties;
            // A single integer identity key becomes SQLite's row id, which numbers new rows.
            var rowIdKey = keys.Count == 1 && keys[0].StoreGeneratedPattern == StoreGeneratedPattern.Identity
                ? keys[0]
                : null;

            // Other columns get store type, length and nullability, so a 50-character nvarchar
            // Name gives "[Name] nvarchar(50) NOT NULL".
            var definitions = entityType.Properties.Select(x => x == rowIdKey
                ? "[" + x.Name + "] INTEGER PRIMARY KEY AUTOINCREMENT"
                : "[" + x.Name + "] " + x.TypeName + (x.MaxLength.HasValue ? "(" + x.MaxLength + ")" : string.Empty)
                  + (x.Nullable ? " NULL" : " NOT NULL")).ToList();

            // Otherwise a table-level PRIMARY KEY lists every key column, composite keys included.
            if (rowIdKey == null)
            {
                definitions.Add("PRIMARY KEY (" + ColumnList(keys) + ")");
            }

            foreach (var associationSet in container.AssociationSets)
            {
                var constraint = associationSet.ElementType.Constraint;
                // Only associations with a constraint whose dependent end is this set add a
                // foreign key here.
                if (constraint == null
                    || associationSet.AssociationSetEnds[constraint.ToRole.Name].EntitySet != entitySet)
                {
                    continue;
                }

                var principal = associationSet.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                // For example, a GroupId column referencing a Groups table keyed by Id gives
                // FOREIGN KEY ([GroupId]) REFERENCES [Groups] ([Id]).
                definitions.Add("FOREIGN KEY (" + ColumnList(constraint.ToProperties) + ") REFERENCES ["
                                + TableName(principal) + "] (" + ColumnList(constraint.FromProperties) + ")");
            }

            return "CREATE TABLE [" + TableName(entitySet) + "] (" + string.Join(", ", definitions) + ")";
        }
    }
}
