/*
 * Disposable transaction contract: start, commit or roll back a transaction over the exposed
 * IDatabase.
 */
using System;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public interface IUnitOfWork : IDisposable
    {
        void CommitTransaction();
        void StartTransaction();

        IDatabase Database { get; }

        void RollbackTransaction();
    }
}
