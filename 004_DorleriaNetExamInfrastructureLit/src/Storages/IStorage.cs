using System;
using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages;

/// <summary>
/// Reads and writes documents; a write returns the document as stored.
/// </summary>
public interface IStorage<TData> : IReadOnlyStorage<TData>
    where TData : class
{
    Task<TData> AddAsync(TData data);

    Task<TData> UpdateAsync(TData data);

    Task DeleteAsync(Guid id);
}
