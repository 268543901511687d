namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    using Entities;
    using Common;
    using System.Linq;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Service for processing db versions
    /// </summary>
    public class DbVersionService : ServiceBase<IRepository<DbVersion, int>, DbVersion, int>, IDbVersionService
    {
        private readonly IDbMigrationService m_migrationService;

        /// <summary>
        /// Holds the last read database and content versions; replaced with a fresh Lazy whenever a
        /// migration succeeds, so the next read queries the table again.
        /// </summary>
        private Lazy<Tuple<int, string>> m_versionCache;

        /// <summary>
        /// Creates service using given repository, unit of work and migration service
        /// </summary>
        /// <param name="repository">repository to get gata from</param>
        /// <param name="unitOfWork">Unit of work</param>
        /// <param name="migrationService">The database version migration service to use</param>
        public DbVersionService(IRepository<DbVersion, int> repository, IUnitOfWork unitOfWork, IDbMigrationService migrationService)
            : base(repository, unitOfWork)
        {
            m_migrationService = migrationService;
            InvalidateVersionCache();
        }

        private void InvalidateVersionCache()
        {
            // Nothing is read from the database here; the query runs on first access to
            // DatabaseVersion or ContentVersion.
            m_versionCache = new Lazy<Tuple<int, string>>(GetDbVersion);
        }

        [DebuggerStepThrough]
        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        private Tuple<int, string> GetDbVersion()
        {
            try
            {
                // Rows without an UpdateTime are ignored; the newest timestamp decides both
                // versions, so they always come from the same row.
                var lastVersion = SelectAll().Where(x => x.UpdateTime != null).OrderByDescending(x => x.UpdateTime).First();
                return Tuple.Create(lastVersion.Version, lastVersion.ContentVersion);
            }
            catch (InvalidOperationException)
            {
                // An empty table is reported as version 0 with content "00000000", which makes
                // both update methods treat the database as outdated; other failures, such as a
                // locked database, are thrown.
                return Tuple.Create(0, "00000000");
            }
        }

        #region IDbVersionService Members

        /// <summary>
        /// Gets the attached database
        /// </summary>
        public IDatabase Database => UnitOfWork.Database;

        /// <summary>
        /// Gets database content version
        /// </summary>
        public string ContentVersion => m_versionCache.Value.Item2;

        /// <summary>
        /// Gets database version
        /// </summary>
        public int DatabaseVersion => m_versionCache.Value.Item1;

        /// <summary>
        /// Updates the database to last supported version
        /// </summary>
        public void UpdateDatabase()
        {
            // Migration runs only when the service supports a newer version than the cached one.
            if (m_migrationService.MaxSupportedDbVersion > DatabaseVersion)
            {
                var result = m_migrationService.UpdateDatabase(this);
                if (result)
                {
                    // The cache is reset only on success, so a failed migration keeps reporting
                    // the old versions.
                    InvalidateVersionCache();
                }
            }
        }

        /// <summary>
        /// Updates the content data to last supported version
        /// </summary>
        public void UpdateContent()
        {
            // Content versions are compared as ordinal strings, so they only order correctly when
            // they have equal length, e.g. "00000000" against "20000101".
            if (string.CompareOrdinal(m_migrationService.MaxSupportedContentVersion, ContentVersion) > 0)
            {
                var result = m_migrationService.UpdateContent(this);
                if (result)
                {
                    InvalidateVersionCache();
                }
            }
        }

        #endregion
    }
}
