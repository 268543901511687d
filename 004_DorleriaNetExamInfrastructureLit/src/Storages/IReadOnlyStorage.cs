/*
 * Reads documents by Guid, one at a time in async or blocking form, or as async lists, either all
 * of them or a given set of Ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages;

/// <summary>
/// Reads documents by their Id.
/// </summary>
public interface IReadOnlyStorage<TData>
    where TData : class
{
    Task<TData?> GetAsync(Guid id);

    TData? Get(Guid id);

    Task<IReadOnlyList<TData>> GetListAsync();

    Task<IReadOnlyList<TData>> GetListAsync(IReadOnlyList<Guid> idList);
}
