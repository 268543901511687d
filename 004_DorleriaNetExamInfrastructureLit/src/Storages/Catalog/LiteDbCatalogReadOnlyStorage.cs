/*
 * Read-only lookups over versioned catalog records stored in LiteDB, seeing only versions that
 * nothing has replaced. Every public query starts from GetNotReplacedGroupQueryable and then
 * filters by Id or StableId. The list lookups return records in the order of the ids the caller
 * passed. The StableId index is created through the base class's one-time EnsureIndexes hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.LiteDB.Extensions;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.LiteDb;
using LiteDB;
using NetExamCDB.SharedDTO;
using NetExamCDB.SharedDTO.Versioning;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog;

public abstract class LiteDbCatalogReadOnlyStorage<TData>
	: LiteDbReadOnlyStorage<TData>, ICatalogReadOnlyStorage<TData>
	where TData : VersioningElementBase, IIdObject
{
	protected LiteDbCatalogReadOnlyStorage(ILiteDbDatabase database)
		: base(database)
	{
	}

	/// <summary>
	/// Runs once for each record type, the first time a storage for that type is built, so the
	/// StableId filters below can use an index.
	/// </summary>
	protected override void EnsureIndexes(ILiteCollection<TData> collection)
	{
		collection.EnsureIndex(data => data.StableId);
	}

	public Task<TData?> GetByStableId(Guid stableId)
	{
		return GetNotReplacedGroupQueryable()
			.Where(data => data.StableId == stableId)
			.FirstOrDefaultAsync();
	}

	/// <summary>
	/// A replaced version is filtered out first, so asking for its Id yields null.
	/// </summary>
	public Task<TData?> GetById(Guid id)
	{
		return GetNotReplacedGroupQueryable()
			.Where(data => data.Id == id)
			.FirstOrDefaultAsync();
	}

	public async Task<IReadOnlyList<TData>> GetListByStableIdListAsync(IReadOnlyList<Guid> idList)
	{
		var list = await GetNotReplacedGroupQueryable()
			.Where(data => idList != null && idList.Contains(data.StableId))
			.ToListAsync();
		// Sorts by each record's position in the caller's list, so an idList of [B, A] returns B
		// before A; a null idList matches nothing and gives an empty array.
		var ordered = list.OrderBy(data => idList?.IndexOf(data.StableId));
		var result = ordered
			.ToArray();
		return result;
	}

	public IReadOnlyList<TData> GetListByStableIdList(IReadOnlyList<Guid> idList)
	{
		var list = GetNotReplacedGroupQueryable()
			.Where(data => idList != null && idList.Contains(data.StableId))
			.ToList();
		var ordered = list.OrderBy(data => idList?.IndexOf(data.StableId));
		var result = ordered
			.ToArray();
		return result;
	}

	/// <summary>
	/// Every lookup in this class goes through here, so callers only ever see the current version
	/// of each element.
	/// </summary>
	protected ILiteQueryable<TData> GetNotReplacedGroupQueryable()
	{
		// group contains replaced and not replaced elements. First select not replaced elements.
		return m_collection
			.Query()
			.Where(data => data.ReplacedById == null);
	}
}
