/*
 * Brings the SQL database behind an Entity Framework DbContext up to the structure and data the
 * program expects, and records the result in a DBVERSION table. Upgrade reads the newest recorded
 * version and runs the empty Initial step when no version is found. It then runs the numbered
 * migrations _1 to _5, each in its own transaction, stops at the first one that fails, and appends
 * a version row. InvalidateSchema works on its own: it compares the entity model with
 * INFORMATION_SCHEMA.COLUMNS and adds any missing tables and columns. All SQL goes through one
 * lazily built SqlContext over the DbContext's connection, and disposing this object also disposes
 * that DbContext.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Notifications;
using Dorleria.Toolkit.Localization;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Migrations
{
    /// <summary>
    /// Позволяет обновить структуру базы данных на новую
    /// </summary>
    public partial class DbMigration<T> : IDisposable where T : DbContext
    {
        /// <summary>
        /// Built on first use over the DbContext's own connection, so the transaction that
        /// ApplyMigration begins on that connection belongs to the same connection the helpers
        /// below run SQL on.
        /// </summary>
        private readonly Lazy<SqlContext> _sqlContext;
        private readonly T _context;
        /// <summary>
        /// Position decides meaning: the entry at index i takes the database from version i to
        /// version i + 1, so MigrateToLatestVersion skips as many entries as the stored version.
        /// </summary>
        private readonly Action<DbTransaction>[] _migrations;
        /// <summary>
        /// Both version caches are replaced by SetDbVersion and SetContentVersion, so later reads
        /// return the value just written instead of querying again.
        /// </summary>
        private Lazy<int> _dbVersion;
        private Lazy<string> _dbContentVersion;
        private bool _isDisposed;
        /// <summary>
        /// Used only by _1, to queue a message when students had their category changed.
        /// </summary>
        private readonly IDelayedNotificationService _notificationService;

        /// <summary>
        /// The fixed ids of the ticket categories that every user database shares; _4 moves older
        /// categories of the same names onto them.
        /// </summary>
        private static readonly Guid dopog = new Guid("cd86b464-f830-4c0b-9c92-4d3b06fb8b55");
        private static readonly Guid abCategory = new Guid("464c1747-2bef-4eb9-a37c-039f767e31a1");
        private static readonly Guid cdCategory = new Guid("a259a7be-c234-4734-a40a-55ccf682fb76");

        /// <summary>
        /// Writes only the description column of the row with the given id; a missing row updates
        /// nothing. It runs with throwOnSqlError false.
        /// </summary>
        private void UpdateCategory(DbTransaction transaction, Guid id, string name, string description, int ordinal)
        {
            SqlNonQuery("UPDATE TicketCategories SET description = {0} WHERE id = {1}",
                false, transaction, description, id);
        }

        /// <summary>
        /// First migration: adds archive flags, the StudentCategories table and category
        /// descriptions, then renumbers Students.category_type onto the new StudentCategories ids.
        /// </summary>
        private void _1(DbTransaction transaction)
        {
            SqlNonQuery("ALTER TABLE Images ADD isArchive BIT NOT NULL DEFAULT(0)", false, transaction);
            SqlNonQuery("ALTER TABLE Questions ADD isArchive BIT NOT NULL DEFAULT(0)", false, transaction);
            SqlNonQuery("ALTER TABLE Tickets ADD isArchive BIT NOT NULL DEFAULT(0)", false, transaction);

            // Rows that existed before the column was added get 0 wherever isArchive is still
            // NULL.
            SqlNonQuery("UPDATE Questions SET isArchive = convert(BIT, 0) WHERE isArchive IS NULL", false, transaction);
            SqlNonQuery("UPDATE Tickets SET isArchive = convert(BIT, 0) WHERE isArchive IS NULL", false, transaction);
            SqlNonQuery("UPDATE Images SET isArchive = convert(BIT, 0) WHERE isArchive IS NULL", false, transaction);

            SqlNonQuery("CREATE TABLE StudentCategories (Id INT PRIMARY KEY, Ordinal INT NOT NULL, Name NVARCHAR(10) NOT NULL, TicketCategoryId UNIQUEIDENTIFIER NOT NULL)", false, transaction);

            SqlNonQuery("ALTER TABLE TicketCategories ADD description NVARCHAR(1024)", false, transaction);

            // These run with throwOnSqlError false. The rows with these fixed ids are inserted by
            // _4, which also sets their descriptions itself.
            UpdateCategory(transaction, dopog, "DOPOG", "Опасные грузы", 100);
            UpdateCategory(transaction, abCategory, "AB", "Комплект «М» и «А1-В»", 1);
            UpdateCategory(transaction, cdCategory, "CD", "Комплект «С1-D», «Tm» и «Tb»", 2);

            // The Id column is the value that Students.category_type holds after the renumbering
            // below, for example "B" is 4 and "DOPOG" is 100. _3 later reassigns the Ordinal
            // values.
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 0, "M", 1, abCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 1, "A1", 2, abCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 2, "A", 3, abCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 3, "B1", 4, abCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 4, "B", 5, abCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 5, "BE", 6, abCategory);
            
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 6, "С1", 7, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 7, "С1Е", 8, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 8, "C", 9, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 9, "СЕ", 10, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 10, "D1", 11, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 11, "D1E", 12, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 12, "D", 13, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 13, "DE", 14, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 14, "Tm", 15, cdCategory);
            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 15, "Tb", 16, cdCategory);

            SqlNonQuery("INSERT INTO StudentCategories (Id, Name, Ordinal, TicketCategoryId) VALUES({0},{1},{2},{3})", transaction, 100, "DOPOG", 17, dopog);
            
            // Order matters because some targets are also sources. 4→12 runs before 1→4, and 2→8
            // runs before 0→2. Otherwise a student with code 1 would become 4 and then 12. Codes 3
            // and 7 are moved before any row could take those values.
            SqlNonQuery("UPDATE Students SET category_type = 100 WHERE category_type = 7", transaction);
            SqlNonQuery("UPDATE Students SET category_type = 15 WHERE category_type = 6", transaction);
            SqlNonQuery("UPDATE Students SET category_type = 14 WHERE category_type = 5", transaction);
            SqlNonQuery("UPDATE Students SET category_type = 12 WHERE category_type = 4", transaction);
            SqlNonQuery("UPDATE Students SET category_type = 8  WHERE category_type = 2", transaction);
            SqlNonQuery("UPDATE Students SET category_type = 4  WHERE category_type = 1", transaction);
            SqlNonQuery("UPDATE Students SET category_type = 2  WHERE category_type = 0", transaction);

            // Code 3 goes to 8, the "C" row. The affected row count decides whether the user is
            // told about it.
            var hasCorrectedCategories = SqlNonQuery("UPDATE Students SET category_type = 8 WHERE category_type = 3", transaction) > 0;

            if (hasCorrectedCategories)
            {
                // The message is queued with the delayed notification service, not shown during
                // the transaction.
                _notificationService.Do(x =>
                {
                    var title = LocalizableString.Create("DBUpdate.MsgBoxTitle", "Обновление базы данных");
                    var text = LocalizableString.Create("DBUpdate.BCToBNotificationText", "Курсантам, имеющим категорию «В, С» при обновлении была присвоена категория «С».");
                    x.PushMessage(title,
                        text);
                });
            }
        }

        private void _2(DbTransaction transaction)
        {
            // Runs the image hash setup on the shared SqlContext inside this migration's
            // transaction.
            DbLookupDataUpdater.InitializeImageHashes(_sqlContext.Value, transaction);
        }
        
        private void _3(DbTransaction transaction)
        {
            // Only Ordinal is rewritten and the Ids stay the same. For example "A" (Id 2) becomes
            // first with 0 and "M" (Id 0) moves to 13. Id 100 (DOPOG) is not touched and keeps 17.
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 0 WHERE  Id = 2", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 1 WHERE  Id = 1", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 2 WHERE  Id = 4", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 3 WHERE  Id = 3", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 4 WHERE  Id = 8", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 5 WHERE  Id = 6", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 6 WHERE  Id = 12", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 7 WHERE  Id = 10", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 8 WHERE  Id = 5", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 9 WHERE  Id = 9", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 10 WHERE Id = 7", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 11 WHERE Id = 13", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 12 WHERE Id = 11", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 13 WHERE Id = 0", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 14 WHERE Id = 14", transaction);
            SqlNonQuery("UPDATE StudentCategories SET Ordinal = 15 WHERE Id = 15", transaction);
        }
        
        private void _4(DbTransaction transaction)
        {
            // Creates the three categories under their fixed ids with throwOnSqlError false. The
            // pairing query below then finds older rows that share their names.
            SqlNonQuery("INSERT INTO TicketCategories (id, name, ordinalNum, description) VALUES({0}, {1}, {2}, {3})",
                        false, transaction, abCategory, "AB", 1, "Комплект «М» и «А1-В»");

            SqlNonQuery("INSERT INTO TicketCategories (id, name, ordinalNum, description) VALUES({0}, {1}, {2}, {3})",
                        false, transaction, cdCategory, "CD", 2, "Комплект «С1-D», «Tm» и «Tb»");

            SqlNonQuery("INSERT INTO TicketCategories (id, name, ordinalNum, description) VALUES({0}, {1}, {2}, {3})",
                        false, transaction, dopog, "DOPOG", 100, "Опасные грузы");

            // Pairs each category whose id is not one of the three fixed ones with the fixed
            // category of the same name. An older "AB" row yields (its id, abCategory). The list
            // is read fully before the loop, because the loop rewrites these rows.
            var otherCategories = _sqlContext.Value.GetRows(() => new { SourceId = Guid.Empty, TargetId = Guid.Empty },
                                                            @"select a.id SourceId, b.id TargetId from TicketCategories a, TicketCategories b WHERE a.name = b.name AND a.id <> b.id and a.id not in ({0}) and b.id in ({0})",
                                                            transaction, new [] { dopog, abCategory, cdCategory })
                                                 .ToList();

            // For each old id, groups, tickets and student categories are moved to the fixed id
            // before the old row is deleted, and each update's row count is traced.
            foreach (var categoryEntry in otherCategories)
            {
                var recordsAffected = SqlNonQuery("UPDATE Groups SET TicketCategories_id = {1} WHERE TicketCategories_id = {0}", transaction, categoryEntry.SourceId, categoryEntry.TargetId);
                Trace.WriteLine("[M4] Groups affected: " + recordsAffected);

                recordsAffected = SqlNonQuery("UPDATE Tickets SET categoryId = {1} WHERE categoryId = {0}", transaction, categoryEntry.SourceId, categoryEntry.TargetId);
                Trace.WriteLine("[M4] Tickets affected: " + recordsAffected);

                recordsAffected = SqlNonQuery("UPDATE StudentCategories SET TicketCategoryId = {1} WHERE TicketCategoryId = {0}", transaction, categoryEntry.SourceId, categoryEntry.TargetId);
                Trace.WriteLine("[M4] Student categories affected: " + recordsAffected);
            }

            // The delete runs only when old rows were found. It passes all their source ids as one
            // collection for the IN list.
            if (otherCategories.Any())
            {
                SqlNonQuery("DELETE FROM TicketCategories WHERE id IN ({0})", transaction, otherCategories.Select(x => x.SourceId));
            }
        }

        private void _5(DbTransaction transaction)
        {
            // The last entry in _migrations; once it commits, the recorded version becomes 5.
            UpdateImageMapping(transaction);
        }

        /// <summary>
        /// Same as the overload below, but runs with no transaction.
        /// </summary>
        [DebuggerStepThrough]
        private TResult Sql<TResult>(string query, TResult defaultValue, bool throwOnSqlError, params object[] args)
        {
            return Sql(query, defaultValue, throwOnSqlError, null, args);
        }

        [DebuggerStepThrough]
        private TResult Sql<TResult>(string query, TResult defaultValue, bool throwOnSqlError, DbTransaction transaction, params object[] args)
        {
            // defaultValue is given both as InvokeSql's fallback result and as the state that
            // ExecuteScalarInternal returns for NULL.
            return _sqlContext.Value
                              .InvokeSql(query,
                                         args,
                                         ExecuteScalarInternal<TResult>,
                                         defaultValue,
                                         throwOnSqlError,
                                         transaction: transaction,
                                         state: defaultValue);
        }

        /// <summary>
        /// A NULL column value, or no row, becomes the default passed to Sql; for example, a NULL
        /// ContentVersion reads as "".
        /// </summary>
        [DebuggerStepThrough]
        private TResult ExecuteScalarInternal<TResult>(IDbCommand x, object state)
        {
            var result = x.ExecuteScalar();

            if (result is DBNull || result == null) return (TResult)state;

            return (TResult)result;
        }

        /// <summary>
        /// The overloads that have no throwOnSqlError argument pass true. Every overload gives -1
        /// as InvokeSql's default result.
        /// </summary>
        [DebuggerStepThrough]
        private int SqlNonQuery(string query, params object[] args)
        {
            return SqlNonQuery(query, true, args);
        }

        [DebuggerStepThrough]
        private int SqlNonQuery(string query, DbTransaction transaction, params object[] args)
        {
            return SqlNonQuery(query, true, transaction, args);
        }

        [DebuggerStepThrough]
        private int SqlNonQuery(string query, bool throwOnSqlError, params object[] args)
        {
            return _sqlContext.Value.InvokeSql(query, args, ExecuteNonQueryInternal, -1, throwOnSqlError);
        }

        [DebuggerStepThrough]
        private int SqlNonQuery(string query, bool throwOnSqlError, DbTransaction transaction, params object[] args)
        {
            return _sqlContext.Value.InvokeSql(query, args, ExecuteNonQueryInternal, -1, throwOnSqlError, transaction);
        }

        [DebuggerStepThrough]
        private int ExecuteNonQueryInternal(IDbCommand command, object state)
        {
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// None of the Lazy values is evaluated here, so it does not matter that _sqlContext is
        /// assigned after the lazies that depend on it.
        /// </summary>
        public DbMigration(T context, IDelayedNotificationService notificationService)
        {
            _notificationService = notificationService;
            _context = context;
            _migrations = CollectMigrations();
            _dbVersion = new Lazy<int>(GetCurrentDbVersion);
            _dbContentVersion = new Lazy<string>(GetCurrentDbContentVersion);
            _sqlContext = new Lazy<SqlContext>(() =>
                                               new SqlContext(_context.Database.Connection,
                                                              checkConnectionString: false,
                                                              readOnly: true));
        }

        /// <summary>
        /// New migrations must be added only at the end. Inserting or reordering entries would
        /// change which steps a stored version number counts as done.
        /// </summary>
        private Action<DbTransaction>[] CollectMigrations()
        {
            return new Action<DbTransaction>[]
                   {
                       _1,
                       _2,
                       _3,
                       _4,
                       _5
                   };
        }
        
        /// <summary>
        /// Equal to the number of migrations, currently 5.
        /// </summary>
        public int LastAvailableVersion => _migrations.Length;

        public int CurrentDbVersion => _dbVersion.Value;

        public string CurrentContentVersion => _dbContentVersion.Value;

        /// <summary>
        /// For a database with no recorded version, this commits the empty Initial step, writes
        /// version 0, and then runs all five migrations. If Initial fails, nothing else runs.
        /// </summary>
        public void Upgrade()
        {
            var version = CurrentDbVersion;
            // -1 is the default of GetCurrentDbVersion when DBVERSION yields no row or a NULL.
            if (version == -1)
            {
                if (ApplyMigration(Initial))
                {
                    version = 0;
                    SetDbVersion(version);
                }
                else
                {
                    return;
                }
            }

            MigrateToLatestVersion(version);
        }

        /// <summary>
        /// Starting from 2, this runs _3, _4 and _5. If _4 fails, the loop stops at 3, _5 is never
        /// tried, and 3 is recorded.
        /// </summary>
        private void MigrateToLatestVersion(int version)
        {
            // A stored version above 5, say 7, is clamped to 5, so nothing runs and the row
            // written afterwards records 5.
            if (version >= LastAvailableVersion) version = LastAvailableVersion;

            var currentVersion = version;

            foreach (var migration in _migrations.Skip(version))
            {
                if (!ApplyMigration(migration)) break;
                currentVersion++;
            }

            // A row is appended even when no migration ran.
            SetDbVersion(currentVersion);
        }

        /// <summary>
        /// Each migration gets its own transaction on the DbContext connection. Any exception rolls
        /// back only that migration and is turned into false, so the caller sees no exception.
        /// </summary>
        private bool ApplyMigration(Action<DbTransaction> migration)
        {
            using (var transaction = _context.Database.Connection.BeginTransaction())
            {
                try
                {
                    migration(transaction);
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Appends a new DBVERSION row that carries the newest DbVersion with the new content
        /// version. It uses no transaction and throws on SQL errors.
        /// </summary>
        public void SetContentVersion(string version)
        {
            // Reads the database directly with a default of 0, not through the cached
            // CurrentDbVersion.
            var dbVersion = _sqlContext.Value.Sql("SELECT DbVersion FROM DBVERSION ORDER BY UpdateTime DESC", 0);
            SqlNonQuery("INSERT INTO DBVERSION (DbVersion, ContentVersion, UpdateTime) VALUES ({0},{1},{2})",
                        throwOnSqlError: true,
                        args: new object[] { dbVersion, version, DateTime.Now });

            _dbContentVersion = new Lazy<string>(() => version);
        }

        private void SetDbVersion(int version)
        {
            // Each change appends a new row, whose Id the database numbers. Readers take the row
            // with the latest UpdateTime. The current content version is carried into the new row.
            SqlNonQuery("INSERT INTO DBVERSION (DbVersion, ContentVersion, UpdateTime) VALUES ({0}, {1}, {2})",
                        version, CurrentContentVersion, DateTime.Now);

            _dbVersion = new Lazy<int>(() => version);
        }

        /// <summary>
        /// ExecuteScalar reads the first column of the first row, which is the newest row because
        /// of the descending UpdateTime order.
        /// </summary>
        [DebuggerNonUserCode]
        private int GetCurrentDbVersion()
        {
            return Sql("SELECT DbVersion FROM DBVERSION ORDER BY UpdateTime DESC", -1, false);
        }

        [DebuggerNonUserCode]
        private string GetCurrentDbContentVersion()
        {
            var result = Sql("SELECT ContentVersion FROM DBVERSION ORDER BY UpdateTime DESC", "", false);
            if (string.IsNullOrWhiteSpace(result)) result = "00000001";

            return result;
        }

        /// <summary>
        /// Dispose(false) does nothing here and the DbContext is left alone, because only the
        /// explicit Dispose call releases it.
        /// </summary>
        ~DbMigration()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        /// <summary>
        /// Synchronized and guarded by _isDisposed, so a repeated call returns without disposing
        /// the DbContext again.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Dispose()
        {
            if (_isDisposed) return;

            _isDisposed = true;
            Dispose(true);
            _context.Dispose();
        }

        #region Migrations

        /// <summary>
        /// Empty step; applying it only commits an empty transaction, which lets Upgrade record
        /// version 0.
        /// </summary>
        private void Initial(DbTransaction transaction)
        {
        }
        #endregion

        /// <summary>
        /// Only adds things: missing tables are created and missing columns are added. Extra
        /// database tables or columns, and columns of a different type, are left as they are. Both
        /// schemas are read before the transaction starts.
        /// </summary>
        public void InvalidateSchema()
        {
            var codeSchema = GetCodeDbSchema();
            var dbSchema = GetDbSchema();

            _sqlContext.Value.StartTransaction();

            try
            {
                // Table names are compared case-insensitively, so "students" in the database
                // matches a "Students" entity table.
                var missingTabels = codeSchema.Keys.Except(dbSchema.Keys, StringComparer.CurrentCultureIgnoreCase).ToList();
                foreach (var table in missingTabels)
                {
                    GenerateTable(table, codeSchema[table], _sqlContext.Value);
                }

                // Intersect yields names as the entity model spells them. The database dictionary
                // uses a case-insensitive comparer, so dbSchema[table] still finds its entry when
                // the case differs.
                var sharedTables = codeSchema.Keys
                                             .Intersect(dbSchema.Keys, StringComparer.CurrentCultureIgnoreCase)
                                             .Except(missingTabels)
                                             .ToList();

                foreach (var table in sharedTables)
                {
                    EnsureSchemaIsCapatablbe(table, codeSchema[table], dbSchema[table], _sqlContext.Value);
                }

                _sqlContext.Value.Commit();
            }
            catch (Exception)
            {
                // Any failure rolls back every table and column added so far and then rethrows,
                // unlike ApplyMigration.
                _sqlContext.Value.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Adds each column that is in the model but not in the database. A NOT NULL column is
        /// added as nullable, filled, and then tightened. Existing rows would otherwise have no
        /// value for it when the constraint is applied.
        /// </summary>
        private void EnsureSchemaIsCapatablbe(string table,
                                              List<DbSchemaItem> codeSchema,
                                              IEnumerable<DbSchemaItem> dbSchema,
                                              SqlContext ctx)
        {
            var missingCols = codeSchema.Select(x => x.DbColumn)
                                            .Except(dbSchema.Select(t => t.DbColumn),
                                                    StringComparer.CurrentCultureIgnoreCase)
                                            .ToList();
            
            foreach (var col in missingCols)
            {
                var dbItem = codeSchema.Find(x => x.DbColumn.Equals(col, StringComparison.CurrentCultureIgnoreCase));

                // IsNullable is changed on the model item itself so that the text appended for
                // dbItem describes a nullable column. Later it is set back to false.
                var originallyNotNullable = !dbItem.IsNullable;
                dbItem.IsNullable = true;

                var sql = new StringBuilder("ALTER TABLE ")
                    .Append(table)
                    .Append(" ADD ")
                    .Append(dbItem);

                ctx.SqlNonQuery(sql.ToString(), true);

                // For a non-nullable column, existing rows get GetDefaultValue() wherever the
                // column is NULL. Only then is the column altered with IsNullable false again.
                if (originallyNotNullable)
                {
                    sql.Clear();

                    sql.Append("UPDATE ")
                       .Append(table)
                       .Append(" SET ")
                       .Append(dbItem.DbColumn)
                       .Append(" = {0} WHERE ")
                       .Append(dbItem.DbColumn)
                       .Append(" IS NULL");

                    ctx.SqlNonQuery(sql.ToString(), true, dbItem.GetDefaultValue());

                    dbItem.IsNullable = false;
                    sql.Clear();

                    sql.Append("ALTER TABLE ")
                       .Append(table)
                       .Append(" ALTER COLUMN ")
                       .Append(dbItem);

                    ctx.SqlNonQuery(sql.ToString(), true);
                }
            }
        }

        /// <summary>
        /// Builds "CREATE TABLE name" followed by the column definitions, separated by commas,
        /// inside parentheses. Each definition is taken from the item's text form, in the order
        /// given.
        /// </summary>
        private void GenerateTable(string table, IEnumerable<DbSchemaItem> list, SqlContext ctx)
        {
            var sql = new StringBuilder("CREATE TABLE ")
                     .AppendLine(table)
                     .Append("(");

            var first = true;
            foreach (var dbSchemaItem in list)
            {
                if (!first)
                {
                    sql.Append(", ");
                }

                first = false;
                sql.Append(dbSchemaItem);
            }

            sql.AppendLine(")");

            ctx.SqlNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reads table name, column name and data type for every column and groups the rows by
        /// table without regard to case. IsNullable is not read here, since only the column names
        /// are compared.
        /// </summary>
        private Dictionary<string, List<DbSchemaItem>> GetDbSchema()
        {
            return _sqlContext.Value
                              .GetRows(() => new DbSchemaItem {Tab = "", Type = "", DbColumn = ""},
                                       "SELECT table_name tab, column_name dbcolumn, data_type type FROM INFORMATION_SCHEMA.COLUMNS ORDER BY tab, dbcolumn")
                              .GroupBy(x => x.Tab, StringComparer.CurrentCultureIgnoreCase)
                              .ToDictionary(x => x.Key,
                                            x => x.ToList(),
                                            StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Takes the element type of each entity set in the conceptual model and keys its columns
        /// by table name. ToDictionary is case-sensitive and throws when two types give the same
        /// name or a name is null.
        /// </summary>
        private Dictionary<string, List<DbSchemaItem>> GetCodeDbSchema()
        {
            var octx = (_context as IObjectContextAdapter).ObjectContext;

            return octx
                  .MetadataWorkspace
                  .GetEntityContainer(octx.DefaultContainerName, DataSpace.CSpace)
                  .BaseEntitySets
                  .Select(x => x.MetadataProperties["ElementType"].Value)
                  .OfType<EntityType>()
                  .ToDictionary(GetEntitySetName, CollectColumns);
        }

        /// <summary>
        /// Reads the value of the "Configuration" metadata entry and asks it for TableName, falling
        /// back to EntitySetName when that is null. The result is null when either value is
        /// missing.
        /// </summary>
        private static string GetEntitySetName(EntityType entityType) =>
            ((MetadataItem) entityType).MetadataProperties["Configuration"]
                                      .Return(x => x.Value, null)
                                      .Return(x =>
                                              {
                                                  var dm = x.AsDynamicMemberContainer();
                                                  return dm.GetPropertyValue<string>("TableName", false) 
                                                      ?? dm.GetPropertyValue<string>("EntitySetName", false);
                                              },
                                               null);
    }
}
