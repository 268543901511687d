using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog;

/// <summary>
/// Reads versioned catalog documents; these lookups give current versions only.
/// </summary>
public interface ICatalogReadOnlyStorage<TData> : IReadOnlyStorage<TData>
    where TData : class
{
    Task<TData?> GetByStableId(Guid stableId);

    Task<TData?> GetById(Guid id);

    Task<IReadOnlyList<TData>> GetListByStableIdListAsync(IReadOnlyList<Guid> idList);

    IReadOnlyList<TData> GetListByStableIdList(IReadOnlyList<Guid> idList);
}
