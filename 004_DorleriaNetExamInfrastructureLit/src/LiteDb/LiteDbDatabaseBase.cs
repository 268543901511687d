/*
 * Wraps a password-protected LiteDB file. The constructor records the file path and secret
 * service, then runs a one-off upgrade pass. The real shared-mode database is opened only on the
 * first collection or file request. Each connection string is rebuilt from secrets revealed at
 * that moment, and the subclass picks the password through GetPassword. Disposal closes the
 * database only if it was ever opened; the finalizer just marks the instance disposed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JetBrains.Annotations;
using LiteDB;
using NetExamCDB.SharedDTO;
using NLog;
using Dorleria.NetExam.Common;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;

namespace Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;

[UsedImplicitly]
public abstract class LiteDbDatabaseBase : ILiteDbDatabase
{
    private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();

    private readonly ISecretService m_secretService;
    private readonly string m_databaseFilePath;
    /// <summary>
    /// Opened on first Value access, and at most once across threads. If the factory throws, Lazy
    /// caches the exception, so later calls rethrow it.
    /// </summary>
    private readonly Lazy<ILiteDatabase> m_database;
    private bool m_disposed;

    protected LiteDbDatabaseBase(ISecretService secretService)
        : this(secretService, KnownConfiguration.s_catalogFilePath)
    {
    }

    /// <summary>
    /// Opens the database file at the given path instead of the machine-wide catalog.
    /// </summary>
    protected LiteDbDatabaseBase(ISecretService secretService, string databaseFilePath)
    {
        m_secretService = secretService;
        m_databaseFilePath = databaseFilePath;
        m_database = new Lazy<ILiteDatabase>(CreateConfiguredLiteDatabase);

        // This runs GetPassword before the derived constructor body has executed, so overrides
        // must not depend on derived fields.
        EnsureUpgraded();
    }

    //Finalizer is defined in case LiteDb is not disposed
    ~LiteDbDatabaseBase()
    {
        Dispose(false);
    }

    public void EnsureUpgraded()
    {
        var connectionString = CreateConnectionString();
        // With Upgrade set, LiteDB converts an older file format while opening; opening and then
        // disposing is enough to perform the upgrade.
        connectionString.Upgrade = true;
        try
        {
            s_logger.Info($"Upgrading database... Target version: {typeof(global::LiteDB.LiteDatabase).Assembly.GetName().Version}. File: {connectionString.Filename}");
            
            var dbForUpdate = new LiteDatabase(connectionString, mapper: null);
            s_logger.Info($"Database sucesfully upgraded or already up-to-date. File: {connectionString.Filename}");
            
            dbForUpdate.Dispose();
        }
        catch (Exception e)
        {
            // The failure is logged but swallowed, so construction still succeeds and any real
            // problem shows up when the lazy database first opens.
            s_logger.Fatal(e, "Error while upgrading database. File: " + connectionString.Filename);
        }
    }
    
    /// <summary>
    /// Buffers the whole stored file in memory before returning it as an array.
    /// </summary>
    public byte[] GetFile(string id)
    {
        using var memoryStream = new MemoryStream();
        m_database.Value.FileStorage.Download(id, memoryStream);
        return memoryStream.ToArray();
    }

    public ILiteCollection<TData> GetCollection<TData>()
    {
        // The collection name comes from TData's type via AttributeUtil; documents inserted
        // without an id get an ObjectId.
        return m_database.Value.GetCollection<TData>(AttributeUtil.GetCollectionName(typeof(TData)), BsonAutoId.ObjectId);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected abstract string GetPassword(Secrets secrets);
    
    private void Dispose(bool disposing)
    {
        if (m_disposed)
            return;

        if (disposing)
        {
            // Checking IsValueCreated avoids opening the database just to close it.
            if (m_database.IsValueCreated)
            {
                try
                {
                    m_database.Value.Dispose();
                }
                catch (Exception e)
                {
                    s_logger.Warn(e, "Error during LiteDB disposal");
                }
            }
        }

        m_disposed = true;
    }

    private ILiteDatabase CreateConfiguredLiteDatabase()
    {
        var connectionString = CreateConnectionString();

        try
        {
            var liteDatabase = new LiteDatabase(connectionString, mapper: null);
            return liteDatabase;
        }
        catch (Exception e)
        {
            s_logger.Fatal(e);
            // Rethrows after logging, so the Lazy caches this failure for every later access.
            throw;
        }
    }

    private ConnectionString CreateConnectionString()
    {
        var secrets = m_secretService.RevealSecrets();
        var databasePassword = GetPassword(secrets);

        // Shared connection mode opens the file per operation, letting several instances use it;
        // journal keeps writes recoverable.
        return new ConnectionString(
            $"filename={m_databaseFilePath};Password={databasePassword};journal=true;Connection=shared");
    }

    /// <summary>
    /// Completes synchronously, with the same download as GetFile wrapped in an already finished
    /// task.
    /// </summary>
    public Task<byte[]> GetFileAsync(string id)
    {
        using var memoryStream = new MemoryStream();
        m_database.Value.FileStorage.Download(id, memoryStream);
        return Task.FromResult(memoryStream.ToArray());
    }
}
