/*
 * Exercises the start-up database update on fresh SQLite user databases made by
 * UserDatabase.CreateFresh. Each test seeds rows with raw SQL through Open and Execute, runs a
 * DbVersionService built by Start over a UnitOfWork, and checks the outcome with Count on a new
 * connection after the unit of work is disposed. The tests are in the shared SQLite collection, so
 * xUnit runs them one at a time; the content test also uses the fixed update file named by
 * ConnectionBuilder.
 */
using System;
using System.IO;
using ConnectionClass;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl;
using Dorleria.NetExam.Infrastructure.Sqlite;
using Dorleria.Tests.Support;
using Xunit;
using static Dorleria.Tests.Support.UserDatabase;

namespace Dorleria.Tests.Migrations
{
    /// <summary>
    /// The update at start, as DbUpdater runs it: the version service with the SQLite migration
    /// service over the program's unit of work.
    /// </summary>
    [Collection(SqliteCollection.Name)]
    public class DatabaseUpdateTests
    {
        /// <summary>
        /// Builds a new service on each call, so a second start reads the stored version afresh
        /// rather than reusing one in memory.
        /// </summary>
        private static DbVersionService Start(IUnitOfWork unitOfWork, Notifications notifications)
        {
            return new DbVersionService(new DbVersionRepository(unitOfWork), unitOfWork, new SqliteMigrationService(unitOfWork, notifications));
        }

        /// <summary>
        /// Returns the first column of the first row as an int, so it reads single values (as in
        /// the category_type check) as well as counts.
        /// </summary>
        private static int Count(string connectionString, string sql, params object[] values)
        {
            using (var connection = Open(connectionString))
            {
                return Convert.ToInt32(Execute(connection, sql, values));
            }
        }

        [SqliteFact]
        public void FirstStartBringsTheDatabaseToTheNewestVersionAndTheNextStartMigratesNothing()
        {
            var connectionString = CreateFresh();
            var student = Guid.NewGuid();
            using (var connection = Open(connectionString))
            {
                // Old category code 3, "B, C", which the first step turns into 8, "C".
                Execute(connection, "INSERT INTO Students (id, name, groupId, code, category_type, IsArchive) VALUES (@p0, 'S', @p1, 1, 3, 0)",
                    student, Guid.NewGuid());
            }

            var notifications = new Notifications();
            using (var unitOfWork = new UnitOfWork(connectionString))
            {
                var versions = Start(unitOfWork, notifications);
                // A fresh database reports version 0, so the update runs every migration step.
                Assert.Equal(0, versions.DatabaseVersion);
                versions.UpdateDatabase();
                // After the update, the stored version equals the newest one the SQLite migration
                // service supports.
                Assert.Equal(new SqliteMigrationService(unitOfWork, notifications).MaxSupportedDbVersion, versions.DatabaseVersion);
            }

            Assert.Equal(8, Count(connectionString, "SELECT category_type FROM Students WHERE id = @p0", student));
            Assert.Equal(17, Count(connectionString, "SELECT COUNT(*) FROM StudentCategories"));
            // The whole update produces exactly one notification text.
            Assert.Single(notifications.Texts);
            // The number of version rows is kept, so the second start can be shown to add none.
            var versionRows = Count(connectionString, "SELECT COUNT(*) FROM DBVERSION");

            using (var unitOfWork = new UnitOfWork(connectionString))
            {
                Start(unitOfWork, notifications).UpdateDatabase();
            }

            Assert.Equal(versionRows, Count(connectionString, "SELECT COUNT(*) FROM DBVERSION"));
        }

        [SqliteFact]
        public void OlderDatabaseRunsOnlyTheLaterStepsWhichMoveItsCategoryOntoTheFixedOne()
        {
            var connectionString = CreateFresh();
            var oldCategory = Guid.NewGuid();
            var group = Guid.NewGuid();
            using (var connection = Open(connectionString))
            {
                // As steps 1 to 3 leave a database: with the description column and version 3.
                Execute(connection, "ALTER TABLE TicketCategories ADD description NVARCHAR(1024)");
                Execute(connection, "INSERT INTO DBVERSION (DbVersion, ContentVersion, UpdateTime) VALUES (3, '00000001', @p0)", DateTime.Now);
                Execute(connection, "INSERT INTO TicketCategories (id, name, ordinalNum) VALUES (@p0, 'AB', 1)", oldCategory);
                Execute(connection, "INSERT INTO Groups (id, name, created, TicketCategories_id, IsArchive) VALUES (@p0, 'G', @p1, @p2, 0)",
                    group, DateTime.Now, oldCategory);
            }

            using (var unitOfWork = new UnitOfWork(connectionString))
            {
                var versions = Start(unitOfWork, new Notifications());
                Assert.Equal(3, versions.DatabaseVersion);
                versions.UpdateDatabase();
                Assert.Equal(5, versions.DatabaseVersion);
            }

            Assert.Equal(0, Count(connectionString, "SELECT COUNT(*) FROM StudentCategories"));
            // The old category row is gone, yet the group still joins to a category named 'AB'
            // under another id, so its reference was moved rather than lost.
            Assert.Equal(0, Count(connectionString, "SELECT COUNT(*) FROM TicketCategories WHERE id = @p0", oldCategory));
            Assert.Equal(1, Count(connectionString,
                "SELECT COUNT(*) FROM Groups g JOIN TicketCategories t ON t.id = g.TicketCategories_id WHERE g.id = @p0 AND t.name = 'AB'", group));
        }

        [SqliteFact]
        public void VersionOfADatabaseLockedByAnotherConnectionIsNotReadAsNought()
        {
            var connectionString = CreateFresh();
            using (var connection = Open(connectionString))
            {
                Execute(connection, "INSERT INTO DBVERSION (DbVersion, ContentVersion, UpdateTime) VALUES (5, '00000001', @p0)", DateTime.Now);
                // The exclusive transaction stays open while the unit of work tries to read. With
                // Default Timeout=1, the read gives up quickly and must throw instead of reporting
                // version 0.
                Execute(connection, "BEGIN EXCLUSIVE");
                using (var unitOfWork = new UnitOfWork(connectionString + ";Default Timeout=1"))
                {
                    Assert.ThrowsAny<Exception>(() => Start(unitOfWork, new Notifications()).DatabaseVersion);
                }
            }
        }

        /// <summary>
        /// On SQLite the update stops at its first T-SQL statement (convert), before the bulk copy
        /// that works only into a SQL CE connection: the user database is restored, the user told,
        /// the file removed.
        /// </summary>
        [SqliteFact]
        public void ContentUpdateIsRolledBackOnSqliteAndTheUserToldAndTheFileRemoved()
        {
            var connectionString = CreateFresh();
            var category = Guid.NewGuid();
            using (var connection = Open(connectionString))
            {
                Execute(connection, "INSERT INTO TicketCategories (id, name, ordinalNum) VALUES (@p0, 'Extra', 3)", category);
            }

            // Removes any update file left from an earlier run, so the file is created fresh
            // below.
            File.Delete(ConnectionBuilder.UpdateFileName);
            using (var update = Open("Data Source=" + ConnectionBuilder.UpdateFileName))
            {
                Execute(update, "CREATE TABLE SystemRegistry ([key] NVARCHAR(50), [value] NVARCHAR(50))");
                Execute(update, "INSERT INTO SystemRegistry VALUES ('version', '4.2.0')");
                // The same category under the content file's id, which the update re-keys to.
                Execute(update, "CREATE TABLE TicketCategories (id UNIQUEIDENTIFIER, name NVARCHAR(30), ordinalNum INT)");
                // A new random id, different from the user database's id for the same category.
                Execute(update, "INSERT INTO TicketCategories VALUES (@p0, 'Extra', 3)", Guid.NewGuid());
            }

            var notifications = new Notifications();
            using (var unitOfWork = new UnitOfWork(connectionString))
            {
                var versions = Start(unitOfWork, notifications);
                versions.UpdateDatabase();
                versions.UpdateContent();
                // The content version is expected to stay "00000001" after the rolled-back update.
                Assert.Equal("00000001", versions.ContentVersion);
            }

            // The update file must be gone afterwards, even though the update failed.
            Assert.False(ConnectionBuilder.UpdateExists);
            Assert.Equal(new[] { "При обновлении билетов возникли проблемы. База данных возвращены в исходное состояние." }, notifications.Texts);
            // The category keeps its original id, because the re-keying was rolled back.
            Assert.Equal(1, Count(connectionString, "SELECT COUNT(*) FROM TicketCategories WHERE id = @p0", category));
        }
    }
}
