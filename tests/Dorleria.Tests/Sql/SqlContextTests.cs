/*
 * Runs SqlContext against SQLite files made in the temp folder. Statements carry values as {n}
 * placeholders that go to the database as parameters: a quote round-trips, an array fills an IN
 * list, and a byte array compares as a blob. A context opened with automaticRollback keeps only
 * what Commit saved once it is disposed. The bulk insert test writes into the run's shared
 * database and reads back through the images service, and the last test calls SqlCeUpgrade on one
 * sound file and one broken file.
 */
using System;
using System.IO;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe;
using Dorleria.Tests.Support;
using Dorleria.Toolkit.Collections;
using Xunit;
using static Dorleria.Tests.Support.UserDatabase;

namespace Dorleria.Tests.Sql
{
    /// <summary>
    /// Joins the collection that UserDatabase defines for the tests that open SQLite.
    /// </summary>
    [Collection(SqliteCollection.Name)]
    public class SqlContextTests
    {
        /// <summary>
        /// Row type for GetRows; its properties carry the names of the columns the queries select.
        /// </summary>
        private sealed class Item
        {
            public int Id { get; set; }

            public string Name { get; set; }
        }

        [SqliteFact]
        public void PlaceholdersGoAsParametersAndTheTransactionCommitsOrRollsBack()
        {
            // Path.GetTempFileName leaves an empty file, which SQLite opens as a new database, so
            // each test starts with no tables.
            using (var connection = Open("Data Source=" + Path.GetTempFileName()))
            {
                using (var sql = new SqlContext(connection, automaticRollback: true))
                {
                    sql.SqlNonQuery("CREATE TABLE Items (Id INT, Name NVARCHAR(20))");
                    // Six values fill the six placeholders in order, giving the rows (1, "it's"),
                    // (2, "b") and (3, "c"). The apostrophe would break a literal pasted into the
                    // text, so reading it back shows that the values went as parameters.
                    sql.SqlNonQuery("INSERT INTO Items (Id, Name) VALUES ({0}, {1}), ({2}, {3}), ({4}, {5})", 1, "it's", 2, "b", 3, "c");
                    // The second argument is the default, and the values for the placeholders
                    // follow it.
                    Assert.Equal("it's", sql.Sql("SELECT Name FROM Items WHERE Id = {0}", "", 1));
                    // One array for one placeholder fills the IN list, so only rows 1 and 3 come
                    // back.
                    Assert.Equal(new[] { 1, 3 }, sql.GetRows<Item>("SELECT Id, Name FROM Items WHERE Id IN ({0}) ORDER BY Id", new[] { 1, 3 }).Select(x => x.Id));
                    // Without this Commit, disposing the context would roll back the table and its
                    // rows.
                    sql.Commit();
                }

                // This context deletes but never commits, so its disposal discards the delete.
                using (var sql = new SqlContext(connection, automaticRollback: true))
                {
                    sql.SqlNonQuery("DELETE FROM Items");
                }

                using (var sql = new SqlContext(connection, automaticRollback: true))
                {
                    // SQLite gives COUNT(*) as a long, so the default is 0L. A count of 3 shows
                    // the delete was rolled back.
                    Assert.Equal(3L, sql.Sql("SELECT COUNT(*) FROM Items", 0L));
                }
            }
        }

        [SqliteFact]
        public void NamedAndBinaryArgumentsGoAsOneParameterEachAndNoRowReadsAsTheDefault()
        {
            using (var connection = Open("Data Source=" + Path.GetTempFileName()))
            using (var sql = new SqlContext(connection, automaticRollback: true))
            {
                sql.SqlNonQuery("CREATE TABLE Items (Id INT, Data BLOB)");
                // The collection's two values fill {0} and {1} in the order they were added, so
                // the id goes to Id and the bytes go to Data.
                var named = new NamedObjectCollection();
                named["id"] = 1;
                named["data"] = new byte[] { 1, 2, 3 };
                sql.SqlNonQuery("INSERT INTO Items (Id, Data) VALUES ({0}, {1})", named);
                // Unlike the int array at the IN list, the byte array stays one blob parameter,
                // and equality on it finds the row.
                Assert.Equal(1L, sql.Sql("SELECT COUNT(*) FROM Items WHERE Data = {0}", 0L, new byte[] { 1, 2, 3 }));
                // No row has Id 2, so the given default 0 comes back.
                Assert.Equal(0, sql.Sql("SELECT Id FROM Items WHERE Id = {0}", 0, 2));
            }
        }

        [SqliteFact]
        public void AFailingQueryYieldsNoRowsAndAnUncommittedTransactionedContextIsRolledBack()
        {
            using (var connection = Open("Data Source=" + Path.GetTempFileName()))
            {
                // The table is created outside any context, so the rollback below leaves it in
                // place.
                Execute(connection, "CREATE TABLE Items (Id INT, Name NVARCHAR(20))");
                using (var sql = new SqlContext(connection, transactioned: true))
                {
                    // A query on a missing table gives an empty list, and the context can still
                    // run the insert after it.
                    Assert.Empty(sql.GetRows<Item>("SELECT Id, Name FROM Missing"));
                    sql.SqlNonQuery("INSERT INTO Items (Id, Name) VALUES (1, 'a')");
                }

                // The transactioned context was disposed without Commit, so its insert is gone.
                Assert.Equal(0L, Execute(connection, "SELECT COUNT(*) FROM Items"));
            }
        }

        [SqliteFact]
        public void BulkInsertedMappingIsFoundByTheImagesServiceAndARefusedRowIsSkipped()
        {
            // A new Guid keeps the name apart from the rows that other tests leave in the shared
            // database.
            var image = new Image { Name = Guid.NewGuid().ToString() };
            var mapping = new ImageMapping { SourceFileName = "old " + image.Name, TargetFileName = image.Name };
            using (var data = new DataLayer())
            {
                data.Images.Insert(image);
                // Open with no argument opens the run's database, the same one the DataLayer uses.
                using (var connection = Open())
                using (var sql = new SqlContext(connection, automaticRollback: true))
                {
                    // The second row has the first one's key.
                    sql.BulkInsert("ImageMappings", new[] { mapping, mapping }, null);
                    sql.Commit();
                }

                // The lookup by the old name goes through the mapping row to the image, so the
                // refused duplicate did not stop the first row.
                Assert.Equal(image.Id, data.Images.GetByName(mapping.SourceFileName).Id);
            }
        }

        [SqliteFact]
        public void UpgradeIsTrueForASoundDatabaseFileAndFalseForABrokenOne()
        {
            var sound = Path.GetTempFileName();
            using (var connection = Open("Data Source=" + sound))
            {
                Execute(connection, "CREATE TABLE Items (Id INT)");
            }

            var broken = Path.GetTempFileName();
            // 4096 bytes of the same character give a file that no database engine accepts.
            File.WriteAllBytes(broken, Enumerable.Repeat((byte)'x', 4096).ToArray());

            // Upgrade reports true for the sound file and false for the broken one.
            Assert.True(SqlCeUpgrade.Upgrade(SqlCeConnectionFactory.CreateConnectionString(sound), SqlCeUpgrade.SQLCEVersion.SQLCE40));
            Assert.False(SqlCeUpgrade.Upgrade(SqlCeConnectionFactory.CreateConnectionString(broken), SqlCeUpgrade.SQLCEVersion.SQLCE40));
        }
    }
}
