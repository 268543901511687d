/*
 * Checks the unit of work over the run's database. The tests cover the tables the model creates on
 * first use, repository reads and writes across separate DataLayers, explicit transactions that
 * roll back or commit, and a save that breaks the key. They also check the disposal of joined
 * units of work, and that SqliteDatabaseCreatorWrapper builds tables only in a database that has
 * none.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.Sqlite;
using Dorleria.Tests.Support;
using Xunit;

namespace Dorleria.Tests.UserDatabase
{
    [Collection(SqliteCollection.Name)]
    public class UnitOfWorkTests
    {
        /// <summary>
        /// Lists every table name in the file, SQLite's own tables included.
        /// </summary>
        private static List<string> TableNames(SQLiteConnection connection)
        {
            var names = new List<string>();
            using (var command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(0));
                }
            }

            return names;
        }

        [SqliteFact]
        public void NewDatabaseGetsTheModelAndKeepsWhatTheRepositoriesWrite()
        {
            var instructor = new Instructor { Id = Guid.NewGuid(), Nick = "crud", Password = "1" };
            using (var data = new DataLayer())
            {
                // Goes through the repository beneath the service.
                data.Instructors.Repository.Insert(instructor);
                instructor.FirstName = "Anna";
                data.Instructors.Repository.Update(instructor);
            }

            // The name is qualified because this namespace, Dorleria.Tests.UserDatabase, hides the
            // support class of the same name.
            using (var connection = Support.UserDatabase.Open())
            {
                var tables = TableNames(connection);
                // All 18 tables of the model must exist; further tables are allowed.
                foreach (var table in new[] { "Answers", "DBVERSION", "Exam", "ExamQuestion", "ExamStudents", "Groups",
                             "Images", "ImageMappings", "Instructors", "InstructorsToGroupsLinks", "Questions",
                             "QuestionCategories", "School", "Students", "StudentCategories", "TestResults",
                             "Tickets", "TicketCategories" })
                {
                    Assert.Contains(table, tables);
                }
            }

            using (var data = new DataLayer())
            {
                var stored = data.Instructors.Repository.Get(instructor.Id);
                Assert.Equal("Anna", stored.FirstName);
                data.Instructors.Repository.Delete(stored);
            }

            using (var data = new DataLayer())
            {
                Assert.False(data.Instructors.Repository.Exists(instructor.Id));
            }
        }

        [SqliteFact]
        public void RolledBackTransactionLeavesNothingAndCommittedOneKeepsItsRows()
        {
            var dropped = new Instructor { Id = Guid.NewGuid(), Nick = "rolled back" };
            var kept = new Instructor { Id = Guid.NewGuid(), Nick = "committed" };
            using (var data = new DataLayer())
            {
                // The insert saves inside the started transaction, and the rollback still discards
                // the row.
                data.UnitOfWork.StartTransaction();
                data.Instructors.Insert(dropped);
                data.UnitOfWork.RollbackTransaction();

                data.UnitOfWork.StartTransaction();
                // The insert does not save on its own; CommitTransaction writes the row.
                data.Instructors.Insert(kept, false);
                data.UnitOfWork.CommitTransaction();
            }

            using (var data = new DataLayer())
            {
                Assert.False(data.Instructors.Exists(dropped.Id));
                Assert.True(data.Instructors.Exists(kept.Id));
            }
        }

        [SqliteFact]
        public void SaveThatBreaksTheKeyFails()
        {
            var instructor = new Instructor { Id = Guid.NewGuid(), Nick = "twice" };
            using (var data = new DataLayer())
            {
                data.Instructors.Insert(instructor);
            }

            using (var data = new DataLayer())
            {
                // Reusing the first instructor's Id in a new DataLayer breaks the key. Any
                // exception type passes.
                Assert.ThrowsAny<Exception>(() => data.Instructors.Insert(new Instructor { Id = instructor.Id, Nick = "twice" }));
            }
        }

        [Fact]
        public void DisposingJoinedUnitsOfWorkDisposesEachOfThem()
        {
            var root = new DisposedUnitOfWork();
            var other = new DisposedUnitOfWork();
            // Disposing what Join returns disposes both units of work.
            root.Join(other).Dispose();

            Assert.True(root.Disposed);
            Assert.True(other.Disposed);
        }

        private sealed class DisposedUnitOfWork : IUnitOfWork
        {
            public bool Disposed { get; private set; }
            /// <summary>
            /// Join and Dispose never use the database, so the stub gives null.
            /// </summary>
            public IDatabase Database => null;
            public void CommitTransaction() { }
            public void StartTransaction() { }
            public void RollbackTransaction() { }
            public void Dispose() => Disposed = true;
        }

        [SqliteFact]
        public void CreatorBuildsAnEmptyDatabaseAndLeavesOneThatHasTables()
        {
            // The first context loads the SQLite configuration that the model builder needs.
            using (new DataLayer())
            {
            }

            var creator = new SqliteDatabaseCreatorWrapper();
            // An empty file; the second file gets the table Other before the creator runs.
            var empty = new SQLiteConnection("Data Source=" + Path.GetTempFileName());
            var used = new SQLiteConnection("Data Source=" + Path.GetTempFileName());
            using (empty)
            using (used)
            {
                used.Open();
                new SQLiteCommand("CREATE TABLE Other (Id INTEGER)", used).ExecuteNonQuery();

                // The model maps only School and is built for the empty connection.
                var builder = new DbModelBuilder();
                builder.Entity<School>().ToTable("School");
                var model = builder.Build(empty);
                // The creator runs on both files with the same model: the empty one gets School,
                // and the one with tables keeps only Other.
                creator.CreateDatabaseIfNotExist(empty, model);
                creator.CreateDatabaseIfNotExist(used, model);

                empty.Open();
                Assert.Contains("School", TableNames(empty));
                Assert.DoesNotContain("School", TableNames(used));
            }
        }
    }
}
