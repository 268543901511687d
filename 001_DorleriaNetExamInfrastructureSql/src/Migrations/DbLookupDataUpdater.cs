/*
 * Merges the contents of a separate SQL CE content database file into the user's database and
 * reports each outcome through delayed notifications. ContentVersion reads the version string from
 * the content file, and when that file's format is rejected it upgrades the file to the 4.0 format
 * in place and tries once more. Update opens the content file, runs UpdateUserDbFrom and then
 * deletes the file. Inside UpdateUserDbFrom both databases are wrapped in SqlContext transactions.
 * Ticket category ids are reconciled by name, and then tickets, question categories, images,
 * questions and answers are bulk copied. The source transaction is rolled back in a finally block,
 * and the target is committed only after every copy step returns.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.Notifications;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Migrations
{
    using static Dorleria.Toolkit.Extensions.NotificationServiceExtensions;
    using static Dorleria.Toolkit.Extensions.NullObject;

    /// <summary>
    /// Updates billet's data in user's database.
    /// </summary>
    public class DbLookupDataUpdater
    {
        /// <summary>
        /// Supplies the user's database connection that UpdateUserDbFrom writes into.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Opens connections to the content file, and is also handed to DbMigration to record the
        /// new content version.
        /// </summary>
        private readonly SqlCeConnectionFactory _connectionFactory;
        private readonly IDelayedNotificationService _notificationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbLookupDataUpdater"/> class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work.</param>
        /// <param name="connectionFactory">The connection factory.</param>
        /// <param name="notificationService">The notification service.</param>
        public DbLookupDataUpdater(IUnitOfWork unitOfWork, SqlCeConnectionFactory connectionFactory, IDelayedNotificationService notificationService)
        {
            _unitOfWork = unitOfWork;
            _connectionFactory = connectionFactory;
            _notificationService = notificationService;
        }

        /// <summary>
        /// Gets the content version.
        /// </summary>
        /// <value>
        /// The content version.
        /// </value>
        public string ContentVersion
        {
            [DebuggerStepThrough]
            get
            {
                // Without an update file the result is an empty string. Every failure other than a
                // format error also ends in an empty string, so callers cannot tell a missing file
                // from an unreadable one.
                if (ConnectionClass.ConnectionBuilder.UpdateExists)
                {
                    try
                    {
                        return GetContentVersion();
                    }
                    catch (SqlCeInvalidDatabaseFormatException)
                    {
                        // A format error triggers one in-place upgrade of the file and one retry.
                        // Any failure in this second attempt is swallowed.
                        try
                        {
                            SqlCeUpgrade.EnsureVersion40(SqlCeConnectionFactory.CreateConnectionString(ConnectionClass.ConnectionBuilder.UpdateFileName));
                            return GetContentVersion();
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                }
                return string.Empty;
            }
        }

        [DebuggerStepThrough]
        private string GetContentVersion()
        {
            // Each call opens its own connection to the content file and disposes it before
            // returning.
            using (SqlCeConnection updateConnection = _connectionFactory.Create(ConnectionClass.ConnectionBuilder.UpdateFileName))
            {
                updateConnection.Open();

                using (var command = updateConnection.CreateCommand())
                {
                    command.CommandText = "SELECT [VALUE] FROM SystemRegistry WHERE [key] = 'version'";
                    // If no 'version' row exists, ExecuteScalar returns null and so does this
                    // method. A DBNull value fails the cast and surfaces in ContentVersion as an
                    // empty string.
                    return (string)command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Updates the user database if source database exists.
        /// </summary>
        public void Update()
        {
            // Errors while opening the file, and any exception that escapes UpdateUserDbFrom, are
            // reported and rethrown, so RemoveUpdateSourceDb is skipped and the file stays.
            // Failures inside the merge itself are caught in UpdateUserDbFrom and do not reach
            // this handler.
            try
            {
                using (SqlCeConnection updateConnection = _connectionFactory.Create(ConnectionClass.ConnectionBuilder.UpdateFileName))
                {
                    updateConnection.Open();

                    // Update Content DB
                    UpdateUserDbFrom(updateConnection);
                }
            }
            catch (Exception ex)
            {
                _notificationService.Do(x => x.PushMessage(
                    LocalizableString.Create("DBUpdate.MsgBoxTitle", "Обновление базы данных"),
                    LocalizableString.Create("DBUpdate.ContentNotInstalled", "Обновление контента не может быть установлено.\nОшибка: {0}.").SetFormatArguments(ex.Message)));
                throw;
            }

            // The content file is deleted only after UpdateUserDbFrom returns and its connection
            // is closed; a failure to delete it is reported by RemoveUpdateSourceDb alone.
            RemoveUpdateSourceDb();
        }

        private void RemoveUpdateSourceDb()
        {
            try
            {
                // File.Delete does not throw for a missing file. Any other failure shows the file
                // name to the user and is rethrown to the caller of Update.
                File.Delete(ConnectionClass.ConnectionBuilder.UpdateFileName);
            }
            catch
            {
                _notificationService.Do(x => x.PushMessage(
                    LocalizableString.Create("DBUpdate.MsgBoxTitle", "Обновление базы данных"),
                    LocalizableString.Create("DBUpdate.ContentFileNotDeleted", "Файл '{0}' не может быть удален. Удалите его вручную до следующего запуска программы.").SetFormatArguments(ConnectionClass.ConnectionBuilder.UpdateFileName)));
                throw;
            }
        }

        private void UpdateUserDbFrom(IDbConnection sourceConnection)
        {
            // The connection belongs to the unit of work. It is opened here only if closed and is
            // never disposed here; only the SqlContext wrapping it is disposed.
            IDbConnection targetConnection = _unitOfWork.Database.GetConnection();

            if (targetConnection.State == ConnectionState.Closed)
            {
                targetConnection.Open();
            }

            using (var targetSqlContext = new SqlContext(targetConnection, automaticRollback: true))
            {
                try
                {
                    using (var sourceSqlContext = new SqlContext(sourceConnection, automaticRollback: true))
                    {
                        try
                        {
                            string sourceContentVersion = sourceSqlContext.Sql<string>("SELECT [VALUE] FROM SystemRegistry WHERE [key] = {0}", "", "version");

                            // The newest DBVERSION row by UpdateTime holds the content version
                            // currently in the user's database.
                            string targetContentVersion = targetSqlContext.Sql<string>("SELECT ContentVersion FROM DBVERSION ORDER BY UpdateTime DESC", "");
                            // The merge runs when the user version is blank, equals "4.1.5", or
                            // the source version sorts after it ordinally. The comparison is
                            // character by character, so "4.10.0" against "4.9.0" compares '1'
                            // with '9', counts as older, and no merge happens. A null source
                            // version also compares lower.
                            if (string.IsNullOrWhiteSpace(targetContentVersion) ||
                                targetContentVersion == "4.1.5" ||
                                string.CompareOrdinal(sourceContentVersion, targetContentVersion) > 0)
                            {
                                // Categories are re-keyed first so that the tickets copied next,
                                // which carry content-database category ids, find those ids in the
                                // user's TicketCategories.
                                FixTicketCategoryIDs(sourceSqlContext, targetSqlContext);
                                ProcessDataTransferOperations(sourceSqlContext, targetSqlContext);
                                // The data is committed before the version is written; the version
                                // is recorded afterwards through a separate migration object built
                                // from the same factory.
                                targetSqlContext.Commit();
                                using (var migration = DbMigration.CreateDefault(_connectionFactory, _notificationService))
                                {
                                    migration.SetContentVersion(sourceContentVersion);
                                }

                                _notificationService.Do(x => x.PushMessage(
                                    LocalizableString.Create("DBUpdate.MsgBoxTitle", "Обновление базы данных"),
                                    LocalizableString.Create("DBUpdate.ContentUpdated", "Билеты успешно обновлены.")));
                            }
                            else
                            {
                                _notificationService.Do(x => x.PushMessage(
                                    LocalizableString.Create("DBUpdate.MsgBoxTitle", "Обновление базы данных"),
                                    LocalizableString.Create("DBUpdate.ContentUpToDate", "Обновление не требуется.")));
                            }
                        }
                        finally
                        {
                            // The content-side transaction is rolled back in every outcome, which
                            // discards the changes the merge made to the content database through
                            // this context.
                            sourceSqlContext.Rollback();
                        }
                    }
                }
                catch (Exception)
                {
                    // Any merge failure undoes the user-side work and shows a message. The
                    // exception is not rethrown, so Update goes on to delete the content file.
                    targetSqlContext.Rollback();
                    _notificationService.Do(x => x.PushMessage(
                        LocalizableString.Create("DBUpdate.MsgBoxTitle", "Обновление базы данных"),
                        LocalizableString.Create("DBUpdate.ContentUpdateFailed", "При обновлении билетов возникли проблемы. База данных возвращены в исходное состояние.")));
                }
            }
        }

        private void FixTicketCategoryIDs(SqlContext sourceContext, SqlContext targetContext)
        {
            Trace.WriteLine("FixTicketCategoryIDs:");
            Trace.Indent();
            try
            {
                // Both databases are read with the same column shape, so the anonymous types match
                // and the rows can be joined directly.
                var sourceTicketCategories = sourceContext.GetRows(
                    () => new { Id = Guid.Empty, Name = "", OrdinalNum = 0 },
                    "SELECT id, name, ordinalNum FROM TicketCategories")
                .ToList();
                Trace.WriteLine("Content DB categories: " + sourceTicketCategories.Count);

                var userTicketCategories = targetContext.GetRows(
                    () => new { Id = Guid.Empty, Name = "", OrdinalNum = 0 },
                    "SELECT id, name, ordinalNum FROM TicketCategories")
                .ToList();
                Trace.WriteLine("User DB categories: " + userTicketCategories.Count);

                // Categories are paired by name, ignoring case under the current culture, and only
                // pairs whose ids differ are kept. For example, content "B" with id S1 and user
                // "b" with id U1 gives SourceId=S1 and TargetId=U1, meaning the user row must move
                // to S1. Duplicate names yield one entry per pair.
                List<MappingInfo> mapping = sourceTicketCategories
                    .Join(
                        userTicketCategories,
                        cat => cat.Name,
                        cat => cat.Name,
                        (c, u) => new MappingInfo
                        {
                            SourceId = c.Id,
                            TargetId = u.Id,
                            Name = u.Name,
                            Ordinal = c.OrdinalNum
                        },
                        StringComparer.CurrentCultureIgnoreCase)
                    .Where(x => x.SourceId != x.TargetId)
                    .ToList();

                Trace.WriteLine("Categories to update: " + mapping.Count);
                // This must run before the moves so that a user row already occupying a SourceId
                // is first moved to a fresh id. Otherwise the INSERT under that id would collide.
                PatchMappings(targetContext, mapping);
                foreach (var m in mapping)
                {
                    Trace.WriteLine("Moving category " + m.Name + " from " + m.TargetId + " to " + m.SourceId);
                    // The row is copied under the new id first, then the Groups, Tickets and
                    // StudentCategories references are repointed, and only then is the old row
                    // deleted. This keeps every reference pointing at an existing category
                    // throughout.
                    string insertQuery = $"INSERT INTO TicketCategories (id, name, ordinalNum, description) SELECT '{m.SourceId}', name, ordinalNum, description FROM TicketCategories WHERE id = '{m.TargetId}'";
                    targetContext.SqlNonQuery(insertQuery);

                    int amount1 = targetContext.SqlNonQuery("UPDATE Groups SET TicketCategories_id = {1} WHERE TicketCategories_id = {0}", m.TargetId, m.SourceId);
                    Trace.WriteLine("Groups affected: " + amount1);
                    int amount2 = targetContext.SqlNonQuery("UPDATE Tickets SET categoryId = {1} WHERE categoryId = {0}", m.TargetId, m.SourceId);
                    Trace.WriteLine("Tickets affected: " + amount2);
                    int amount3 = targetContext.SqlNonQuery("UPDATE StudentCategories SET TicketCategoryId = {1} WHERE TicketCategoryId = {0}", m.TargetId, m.SourceId);
                    Trace.WriteLine("Student categories affected: " + amount3);

                    targetContext.SqlNonQuery("DELETE FROM TicketCategories WHERE id = {0}", m.TargetId);
                }

                {
                    // Content categories with no name match in the user database are inserted with
                    // the content id, name and ordinal. No description is written for them.
                    foreach (var ticketCategory in sourceTicketCategories.FindAll(x => userTicketCategories.Any(t => string.Equals(t.Name, x.Name, StringComparison.CurrentCultureIgnoreCase)) == false))
                    {
                        Trace.WriteLine("Category " + ticketCategory.Name + " was added");
                        targetContext.SqlNonQuery("INSERT INTO TicketCategories (id, name, ordinalNum) VALUES ({0}, {1}, {2})", ticketCategory.Id, ticketCategory.Name, ticketCategory.OrdinalNum);
                    }
                }
            }
            finally
            {
                Trace.Unindent();
            }
        }

        /// <summary>
        /// For each mapping whose SourceId already exists as a user row id, a new entry is inserted
        /// just before it that moves that row to a fresh Guid. Trace with [A]: at i=0 A's SourceId
        /// exists, so X is inserted at 0 and i becomes 1. The loop then increments i to 2, leaving
        /// [X, A] with A not rechecked. Added entries use new Guids, so they need no check
        /// themselves.
        /// </summary>
        private static void PatchMappings(SqlContext targetContext, List<MappingInfo> mapping)
        {
            for (int i = 0; i < mapping.Count; i++)
            {
                MappingInfo m = mapping[i];
                var readTicketCategory = targetContext.GetRows(() => new { Id = Guid.Empty, Name = "", OrdinalNum = 0 }, "SELECT id, name, ordinalNum FROM TicketCategories where id = {0}", false, m.SourceId).FirstOrDefault();
                if (readTicketCategory != null)
                {
                    mapping.Insert(i++, new MappingInfo()
                    {
                        Name = readTicketCategory.Name,
                        Ordinal = readTicketCategory.OrdinalNum,
                        TargetId = readTicketCategory.Id,
                        SourceId = Guid.NewGuid()
                    });
                }
            }
        }

        /// <summary>
        /// Read-only user tickets are archived before the new tickets arrive. Images are handled
        /// after tickets and categories but before questions, because ProcessImages rewrites
        /// Questions.imageId in the content database ahead of the question copy. Finally, NULL
        /// isArchive values in the three copied tables are set to 0.
        /// </summary>
        private void ProcessDataTransferOperations(SqlContext sourceSqlContext, SqlContext targetSqlContext)
        {
            ArchiveOldTickets(targetSqlContext);
            // The column is added to the content Images table inside the source transaction, with
            // a default of 0.
            sourceSqlContext.SqlNonQuery("ALTER TABLE Images ADD isArchive BIT DEFAULT(0)", true);
            CopyTickets(sourceSqlContext, targetSqlContext);
            CopyQuestionCategories(sourceSqlContext, targetSqlContext);

            ProcessImages(sourceSqlContext, targetSqlContext);

            CopyQuestions(sourceSqlContext, targetSqlContext);
            CopyAnswers(sourceSqlContext, targetSqlContext);
            FixArchiveColumn(targetSqlContext, "Tickets");
            FixArchiveColumn(targetSqlContext, "Images");
            FixArchiveColumn(targetSqlContext, "Questions");
        }

        /// <summary>
        /// Content images are hashed, and a hash-to-id map is built for each side. Where a content
        /// image has the same hash as a user image but a different id, the content row is re-keyed
        /// to the user's id, so copied questions point at the image the user already has. Only then
        /// are the images copied.
        /// </summary>
        private void ProcessImages(SqlContext sourceConnection, SqlContext targetConnection)
        {
            InitializeImageHashes(sourceConnection);

            var existingImages = GetImagesHash(targetConnection);
            var newImages = GetImagesHash(sourceConnection);

            var mapping = CreateImageIdMapping(newImages, existingImages);
            UpdateContentImagesTable(sourceConnection, mapping);

            CopyImages(sourceConnection, targetConnection);
        }

        private static void UpdateContentImagesTable(SqlContext sourceConnection, Dictionary<Guid, Guid> mapping)
        {
            foreach (var kv in mapping)
            {
                Guid newImageId = kv.Key;
                Guid knownImageId = kv.Value;

                // A copy of the content row is made under the user's image id, keeping hash and
                // categoryId and setting IsUserOwner and IsArchive to 0. Questions are then
                // repointed to it and the original row is deleted, all inside the source
                // transaction.
                string insertQuery = string.Format(@"INSERT INTO [Images] ([id], [hash], [categoryId], [IsUserOwner], [IsArchive])
SELECT '{0}' [id], [hash], [categoryId], convert(BIT, 0) [IsUserOwner], convert(BIT, 0) [IsArchive]
FROM [Images] 
WHERE [id] = '{1}'", knownImageId, newImageId);

                sourceConnection.SqlNonQuery(insertQuery, true);
                sourceConnection.SqlNonQuery("UPDATE Questions SET imageId = {1} WHERE imageId = {0}", true, newImageId, knownImageId);
                sourceConnection.SqlNonQuery("DELETE FROM Images WHERE id = {0}", true, newImageId);
            }
        }

        /// <summary>
        /// The result maps a content image id to a user image id. It only contains hashes present
        /// on both sides whose ids differ. For example, content {H: C1} and user {H: U1} give {C1:
        /// U1}, while {H: U1} on both sides gives nothing.
        /// </summary>
        private static Dictionary<Guid, Guid> CreateImageIdMapping(Dictionary<Guid, Guid> newImages, Dictionary<Guid, Guid> existingImages)
        {
            var mapping = new Dictionary<Guid, Guid>();
            foreach (var p in newImages)
            {
                if (existingImages.TryGetValue(p.Key, out Guid existingImageId) && existingImageId != p.Value)
                {
                    // Content version 4.1.0 has different id for the same image.
                    mapping[p.Value] = existingImageId;
                }
            }

            return mapping;
        }

        /// <summary>
        /// Hashes shared by more than one row are dropped, so only unambiguous images take part in
        /// matching. If two rows both hash to H, neither appears in the dictionary.
        /// </summary>
        private static Dictionary<Guid, Guid> GetImagesHash(SqlContext targetConnection)
        {
            return targetConnection.GetRows(() => new { Hash = Guid.Empty, Id = Guid.Empty }, "SELECT hash, id FROM Images")
                    .GroupBy(x => x.Hash)
                    .Where(x => x.Count() == 1)
                    .Select(x => x.First())
                    .ToDictionary(x => x.Hash, x => x.Id);
        }

        private void CopyTickets(SqlContext sourceConnection, SqlContext targetConnection)
        {
            int affected1 = BulkCopyTable(sourceConnection, targetConnection, "Tickets");
            Trace.WriteLine("Tickets inserted: " + affected1);
        }

        private void CopyQuestionCategories(SqlContext sourceConnection, SqlContext targetConnection)
        {
            // Only question categories whose id is not yet in the user database are read from the
            // content database and bulk copied, with constraints checked.
            List<Guid> questionCategoryIds = targetConnection.GetRows("SELECT id FROM QuestionCategories").Select(x => (Guid)x[0]).ToList();

            using (var reader = sourceConnection.GetDataReader("SELECT * FROM QuestionCategories WHERE id NOT IN ({0})", questionCategoryIds))
            {
                ((SqlCeConnection)targetConnection.Connection).DoBulkCopy((SqlCeTransaction)targetConnection.Transaction, "QuestionCategories", checkConstraints: true, fireTriggers: true, reader);
            }
        }

        private void CopyImages(SqlContext sourceConnection, SqlContext targetConnection)
        {
            Trace.WriteLine("Copying images");
            int images = BulkCopyTable(sourceConnection, targetConnection, "Images");
            Trace.WriteLine("Images inserted: " + images);
        }

        private void CopyQuestions(SqlContext sourceConnection, SqlContext targetConnection)
        {
            int questions = BulkCopyTable(sourceConnection, targetConnection, "Questions");
            Trace.WriteLine("Questions inserted: " + questions);
        }

        private void CopyAnswers(SqlContext sourceConnection, SqlContext targetConnection)
        {
            int answers = BulkCopyTable(sourceConnection, targetConnection, "Answers");
            Trace.WriteLine("Answers inserted: " + answers);
        }

        private void FixArchiveColumn(SqlContext targetConnection, string table)
        {
            targetConnection.SqlNonQuery("UPDATE " + table + " SET isArchive = convert(BIT, 0) WHERE isArchive IS NULL");
        }

        /// <summary>
        /// Only a SQL CE target is supported; any other connection type throws
        /// NotSupportedException, which UpdateUserDbFrom handles by rolling back.
        /// </summary>
        private static int BulkCopyTable(SqlContext sourceConnection, SqlContext targetConnection, string table)
        {
            var targetSqlCeConnection = targetConnection.Connection as SqlCeConnection;
            if (targetSqlCeConnection != null)
            {
                using (sourceConnection.GetDataReader("SELECT * FROM " + table))
                {
                    return BulkCopyTable(sourceConnection, targetSqlCeConnection, (SqlCeTransaction)targetConnection.Transaction, table);
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The copy reads the content table inside the source transaction, so it sees the re-keyed
        /// images and the added column. The closure reads rows when the timer is disposed, so the
        /// logged count is the number of rows copied. Triggers fire only for Images.
        /// </summary>
        private static int BulkCopyTable(SqlContext sourceConnection, SqlCeConnection targetConnection, SqlCeTransaction transaction, string table)
        {
            int rows = 0;
            using (var performance = new PerformanceCheck(delegate (TimeSpan ts) { Console.Write("Bulk copy of {0} items of table {1} took {2}", rows, table, ts); }))
            {
                using (IDbCommand command = sourceConnection.Connection.CreateCommand())
                {
                    command.CommandText = "SELECT * FROM " + table;
                    command.Transaction = sourceConnection.Transaction;

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        rows = SqlCeExtensions.DoBulkCopy(targetConnection, transaction, table, checkConstraints: true, fireTriggers: table == "Images", reader);
                        return rows;
                    }
                }
            }
        }

        /// <summary>
        /// Every read-only ticket is marked archived before content tickets are added.
        /// </summary>
        private static void ArchiveOldTickets(SqlContext ctxConnection)
        {
            ctxConnection.SqlNonQuery("UPDATE Tickets SET IsArchive = convert(BIT, 1) WHERE isReadOnly = convert(BIT, 1)");
        }

        /// <summary>
        /// SourceId is the id the category must end up with, and TargetId is its current id in the
        /// user database.
        /// </summary>
        class MappingInfo
        {
            public Guid SourceId { get; set; }
            public Guid TargetId { get; set; }
            public string Name { get; set; }
            public int Ordinal { get; set; }

            public override string ToString()
            {
                return "Category '" + Name + "' mapping from " + TargetId + " to " + SourceId;
            }
        }
        /// <summary>
        /// A single MD5 instance is shared by every call to GetGuidByBinaryData.
        /// </summary>
        private static readonly MD5 _md5 = MD5.Create();

        /// <summary>
        /// Adds the hash column and fills it with the MD5 of smallImage for each row that has no
        /// hash yet, so rows hashed earlier are skipped. A NULL smallImage fails the byte[] cast.
        /// </summary>
        public static void InitializeImageHashes(SqlContext sqlContext, IDbTransaction transaction = null)
        {
            sqlContext.SqlNonQuery("ALTER TABLE Images ADD hash UNIQUEIDENTIFIER", false, transaction);

            var rows = sqlContext
                .GetRows(
                    "SELECT id, smallImage FROM Images WHERE hash IS NULL",
                    false,
                    transaction)
                .Select(t => new { RowID = (Guid)t[0], MD5 = GetGuidByBinaryData((byte[])t[1]) });

            foreach (var image in rows)
            {
                sqlContext.SqlNonQuery("UPDATE Images SET hash = {1}  WHERE id = {0}", transaction, image.RowID, image.MD5);
            }
        }

        /// <summary>
        /// An MD5 digest is 16 bytes, exactly the length the Guid constructor needs, so the hash
        /// can be stored as a uniqueidentifier.
        /// </summary>
        private static Guid GetGuidByBinaryData(byte[] data)
        {
            return new Guid(_md5.ComputeHash(data));
        }
    }
}
