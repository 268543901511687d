/*
 * Defines the Entity Framework context for the exam data, with one set per entity table and one
 * mapping configuration per entity. A context is built either from an existing connection, which
 * it does not own by default, or from a connection string turned into a connection by
 * SqlDatabaseConnectionFactory, in which case it owns that connection. The static constructor
 * switches off EF's own database initialization. Instead, OnModelCreating builds the model against
 * the live connection and hands it to SqlDatabaseCreator. SaveChanges opens the connection before
 * saving when it is not already open.
 */
using System;
using System.Data;
using System.Data.Entity;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Extensions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    public class Context : DbContext
    {
        public IDbSet<Answer> Answers { get; set; }
        public IDbSet<Exam> Exams { get; set; }
        public IDbSet<ExamQuestion> ExamQuestions { get; set; }
        public IDbSet<ExamStudent> ExamStudents { get; set; }
        public IDbSet<Group> Groups { get; set; }
        public IDbSet<Image> Images { get; set; }
        public IDbSet<Instructor> Instructors { get; set; }
        public IDbSet<InstructorsToGroupsLink> InstructorsToGroupsLinks { get; set; }
        public IDbSet<Question> Questions { get; set; }
        public IDbSet<QuestionCategory> QuestionCategories { get; set; }
        public IDbSet<School> Schools { get; set; }
        public IDbSet<Student> Students { get; set; }
        public IDbSet<StudentCategory> StudentCategories { get; set; }
        public IDbSet<TestResult> TestResults { get; set; }
        public IDbSet<Ticket> Tickets { get; set; }
        public IDbSet<TicketCategory> TicketCategories { get; set; }
        public IDbSet<DbVersion> DbVersions { get; set; }

        /// <summary>
        /// Runs once per AppDomain before the first Context is used; passing null turns off EF's
        /// initializer, so EF itself never creates or checks the schema and that work is left to
        /// OnModelCreating.
        /// </summary>
        static Context()
        {
            System.Data.Entity.Database.SetInitializer<Context>(null);
        }

        public Context(System.Data.Common.DbConnection connection, bool contextOwnsConnection = false)
            : base(connection, contextOwnsConnection)
        {
            InitializePartial();
        }

        /// <summary>
        /// Passing true makes the context own the connection created here, so disposing the context
        /// also disposes it; SqlDatabaseConnectionFactory.CurrentFactory must be assigned before
        /// this constructor runs.
        /// </summary>
        public Context(string connectionString)
            : this(SqlDatabaseConnectionFactory.CreateDbConnection(connectionString), true)
        { }

        private void InitializePartial()
        {
            // Lazy loading also needs proxy creation; if either setting is off, navigation
            // properties are not loaded on first access.
            Configuration.LazyLoadingEnabled = true;
            Configuration.AutoDetectChangesEnabled = true;
            Configuration.ProxyCreationEnabled = true;
        }

        public override Int32 SaveChanges()
        {
            // Opens the connection unless it already reports ConnectionState.Open; false is the
            // fallback value handed to Return.
            if (!Database.Connection.Return(x => x.State == ConnectionState.Open, false))
            {
                Database.Connection.Open();
            }
            return base.SaveChanges();
        }

        public bool AutoDetectChangesEnabled
        {
            get
            {
                return Configuration.AutoDetectChangesEnabled;
            }
            set
            {
                Configuration.AutoDetectChangesEnabled = value;
            }
        }

        /// <summary>
        /// EF6 builds and caches the model once per context type, so this normally runs on the
        /// first use of a Context rather than for every instance.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.Configurations.Add(new Configurations.AnswerConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.ExamConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.ExamQuestionConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.ExamStudentConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.GroupConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.ImageConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.InstructorConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.InstructorsToGroupsLinkConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.QuestionConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.QuestionCategoryConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.SchoolConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.StudentConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.StudentCategoriesConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.TestResultConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.TicketConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.TicketCategoryConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.ImageMappingConfiguration(""));
            modelBuilder.Configurations.Add(new Configurations.DbVersionConfiguration(null));

            // Build(Database.Connection) produces the model for the connection's provider, and the
            // creator receives both so it can create a missing database from it; a configuration
            // must be added above this call to be part of that model.
            SqlDatabaseCreator.CreateIfNotExistDatabase(Database.Connection, modelBuilder.Build(Database.Connection));
        }
    }
}
