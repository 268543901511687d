using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.Sqlite;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.Notifications;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using Unity;
using Xunit;

namespace Dorleria.Tests.Support
{
    [CollectionDefinition(Name)]
    public sealed class SqliteCollection
    {
        public const string Name = "Sqlite";
    }

    /// <summary>
    /// The user database of the test run: one SQLite file, as EF builds its model, and so the
    /// tables, once a process. The SQLite factories are set as DALInitializer sets them.
    /// </summary>
    internal static class UserDatabase
    {
        private static readonly Lazy<string> s_connectionString = new Lazy<string>(() =>
        {
            SqlDatabaseConnectionFactory.CurrentFactory = new SqliteDatabaseConnectionFactory();
            SqlDatabaseCreator.CurrentCreator = new SqliteDatabaseCreatorWrapper();
            return NewConnectionString();
        });

        private static string NewConnectionString()
        {
            return "Data Source=" + Path.Combine(Path.GetTempPath(), "dorleria-" + Guid.NewGuid().ToString("N") + ".db");
        }

        public static string ConnectionString => s_connectionString.Value;

        public static SQLiteConnection Open(string connectionString = null)
        {
            var connection = new SQLiteConnection(
                new SQLiteConnectionStringBuilder(connectionString ?? ConnectionString) { BinaryGUID = false }.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A new database file with the tables that the creator built in the test run's database and
        /// no rows: what the program finds at a first start.
        /// </summary>
        public static string CreateFresh()
        {
            using (var data = new DataLayer())
            {
                data.UnitOfWork.Database.Context.Database.Initialize(false);
            }

            var connectionString = NewConnectionString();
            using (var source = Open())
            using (var target = Open(connectionString))
            using (var tables = new SQLiteCommand("SELECT sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'", source).ExecuteReader())
            {
                while (tables.Read())
                {
                    Execute(target, tables.GetString(0));
                }
            }

            return connectionString;
        }

        /// <summary>
        /// Runs the statement with the values as @p0, @p1, ...; gives the first column of the first
        /// row.
        /// </summary>
        public static object Execute(SQLiteConnection connection, string sql, params object[] values)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }

                return command.ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// Keeps the texts of the messages pushed for the user.
    /// </summary>
    internal sealed class Notifications : IDelayedNotificationService
    {
        public List<string> Texts { get; } = new List<string>();

        public void Push(LocalizableString title, LocalizableString text) => Texts.Add(text.ToString());
    }

    /// <summary>
    /// The services over the unit of work of the test run's database, resolved as the program
    /// resolves them.
    /// </summary>
    internal sealed class DataLayer : IDisposable
    {
        public DataLayer(ILiteDbDatabase catalog = null)
        {
            Container = Composition.Create(UserDatabase.ConnectionString, catalog);
            UnitOfWork = Container.Resolve<IUnitOfWork>();
        }

        public IUnityContainer Container { get; }
        public IUnitOfWork UnitOfWork { get; }
        public IAnswerService Answers => Container.Resolve<IAnswerService>();
        public IInstructorService Instructors => Container.Resolve<IInstructorService>();
        public IInstructorsToGroupsLinkService Links => Container.Resolve<IInstructorsToGroupsLinkService>();
        public ITicketCategoryService Categories => Container.Resolve<ITicketCategoryService>();
        public IImagesService Images => Container.Resolve<IImagesService>();
        public ITicketService Tickets => Container.Resolve<ITicketService>();
        public IQuestionService Questions => Container.Resolve<IQuestionService>();
        public ITestResultService Results => Container.Resolve<ITestResultService>();
        public IStudentService Students => Container.Resolve<IStudentService>();
        public IGroupService Groups => Container.Resolve<IGroupService>();

        public void Dispose()
        {
            UnitOfWork.Dispose();
            Container.Dispose();
        }
    }
}
