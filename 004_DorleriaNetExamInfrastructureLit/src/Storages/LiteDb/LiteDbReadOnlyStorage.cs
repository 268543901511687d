/*
 * Wraps a LiteDB collection for read-only access by Guid id, either one record or a list. Building
 * a storage opens the collection for TData and, once for each TData per run, lets subclasses
 * create indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.LiteDB.Extensions;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using LiteDB;
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.LiteDb;

public class LiteDbReadOnlyStorage<TData> : IReadOnlyStorage<TData>
	where TData : class, IIdObject
{
	protected readonly ILiteCollection<TData> m_collection;

	/// <summary>
	/// Static in a generic class, so there is one flag for each TData, not one shared by all
	/// storages.
	/// </summary>
	private static bool s_hasInitialIndexesInsuranceTriggered;

	protected LiteDbReadOnlyStorage(ILiteDbDatabase database)
	{
		m_collection = database.GetCollection<TData>();

		// the initial indexes insurance should be triggered only once per application run.
		TriggerInitialIndexInsurance();
	}

	public virtual Task<TData?> GetAsync(Guid id)
	{
		return m_collection.FindByIdAsync(id);
	}

	public virtual TData? Get(Guid id)
	{
		return m_collection.FindById(id);
	}

	public virtual async Task<IReadOnlyList<TData>> GetListAsync()
	{
		return (await m_collection.FindAllAsync()).ToList();
	}

	/// <summary>
	/// Matches on Id only; ids that are not found are skipped, and the result is not ordered to
	/// follow idList.
	/// </summary>
	public async Task<IReadOnlyList<TData>> GetListAsync(IReadOnlyList<Guid> idList)
	{
		var query = m_collection
			.Query()
			.Where(data => idList.Contains(data.Id));
		return await query.ToListAsync();
	}

	protected virtual void EnsureIndexes(ILiteCollection<TData> collection)
	{
	}

	/// <summary>
	/// The flag is set only after EnsureIndexes returns, so if it throws, the next storage built
	/// for the same type tries again.
	/// </summary>
	private void TriggerInitialIndexInsurance()
	{
		if (s_hasInitialIndexesInsuranceTriggered)
			return;

		EnsureIndexes(m_collection);
		s_hasInitialIndexesInsuranceTriggered = true;
	}
}
