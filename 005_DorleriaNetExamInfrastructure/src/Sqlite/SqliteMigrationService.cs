using System;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.SqlCE.Migrations;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe;
using Dorleria.Toolkit.Notifications;

namespace Dorleria.NetExam.Infrastructure.Sqlite
{
    /// <summary>
    /// Brings the SQLite user database to the newest schema with the migration steps, and its
    /// content to that of the update file beside the program.
    /// </summary>
    public class SqliteMigrationService : IDbMigrationService
    {
        private readonly IUnitOfWork m_unitOfWork;
        private readonly IDelayedNotificationService m_notificationService;

        public SqliteMigrationService(IUnitOfWork unitOfWork, IDelayedNotificationService notificationService)
        {
            m_unitOfWork = unitOfWork;
            m_notificationService = notificationService;
        }

        public int MaxSupportedDbVersion
        {
            get
            {
                using (var migration = CreateMigration(m_unitOfWork.Database))
                {
                    return migration.LastAvailableVersion;
                }
            }
        }

        /// <summary>
        /// The version of the update file; empty when there is none.
        /// </summary>
        public string MaxSupportedContentVersion => CreateUpdater().ContentVersion;

        /// <summary>
        /// Runs the steps the database has not had; true when it reached the newest version.
        /// </summary>
        public bool UpdateDatabase(IDbVersionService versionService)
        {
            using (var migration = CreateMigration(versionService.Database))
            {
                migration.Upgrade();
                return migration.CurrentDbVersion == migration.LastAvailableVersion;
            }
        }

        /// <summary>
        /// False when the update file could not be read or removed; the user has been told by then.
        /// </summary>
        public bool UpdateContent(IDbVersionService versionService)
        {
            try
            {
                CreateUpdater().Update();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The migration gets a context of its own over the same file, as it disposes the context it
        /// is given.
        /// </summary>
        private DbMigration<Context> CreateMigration(IDatabase database)
        {
            return new DbMigration<Context>(new Context(database.GetConnection().ConnectionString), m_notificationService);
        }

        private DbLookupDataUpdater CreateUpdater()
        {
            return new DbLookupDataUpdater(m_unitOfWork, new SqlCeConnectionFactory(), m_notificationService);
        }
    }
}
