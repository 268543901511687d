/*
 * Unit of work that further units of work can be attached to; UnitOfWorkExtensions.Join creates
 * and fills it.
 */
using System;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public interface IAggregatedUnitOfWork : IUnitOfWork, IDisposable
    {
        void Attach(IUnitOfWork additionalUnitOfWork);
    }
}
