using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl;
using Dorleria.NetExam.Infrastructure.Sqlite;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.Notifications;
using Dorleria.Toolkit.Patterns;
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
            var connection = new SQLiteConnection(connectionString ?? ConnectionString);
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

    internal sealed class Factory<T> : IFactory<T>
    {
        private readonly Func<T> m_create;

        public Factory(Func<T> create)
        {
            m_create = create;
        }

        public T Create() => m_create();
    }

    /// <summary>
    /// Repositories and services over one unit of work from the SQLite factory, joined as the
    /// program's container joins them.
    /// </summary>
    internal sealed class DataLayer : IDisposable
    {
        public DataLayer()
        {
            UnitOfWork = new SqliteUnitOfWorkFactory(UserDatabase.ConnectionString).Create();
            var uow = UnitOfWork;
            Answers = new AnswerService(new AnswerRepository(uow), uow);
            Instructors = new InstructorService(new InstructorRepository(uow), uow);
            Links = new InstructorsToGroupsLinkService(new InstructorsToGroupsLinkRepository(uow), uow);
            Categories = new TicketCategoryService(new TicketCategoryRepository(uow), uow);
            Images = new ImagesService(new ImageRepository(uow), new ImageMappingRepository(uow), uow);
            Tickets = new TicketService(new TicketRepository(uow), uow,
                new Factory<ITestResultService>(() => Results), new Factory<IQuestionService>(() => Questions));
            Questions = new QuestionService(new QuestionRepository(uow), uow,
                new Factory<IAnswerService>(() => Answers), new Factory<ITestResultService>(() => Results));
            Results = new TestResultService(new TestResultRepository(uow), uow, Questions, Tickets);
            Students = new StudentService(new StudentRepository(uow), uow, Results);
            Groups = new GroupService(new GroupRepository(uow), uow, Students, Instructors, Links);
        }

        public IUnitOfWork UnitOfWork { get; }
        public AnswerService Answers { get; }
        public InstructorService Instructors { get; }
        public InstructorsToGroupsLinkService Links { get; }
        public TicketCategoryService Categories { get; }
        public ImagesService Images { get; }
        public TicketService Tickets { get; }
        public QuestionService Questions { get; }
        public TestResultService Results { get; }
        public StudentService Students { get; }
        public GroupService Groups { get; }

        public void Dispose() => UnitOfWork.Dispose();
    }
}
