/*
 * Adds insert, update and delete to the read-only LiteDB storage. Insert and update re-read the
 * record by Id after writing. LiteDB unique-index failures are rethrown as DuplicateKeyException
 * carrying the index name and the duplicate value.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.LiteDB.Exceptions;
using Dorleria.NetExam.Infrastructure.LiteDB.Extensions;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using LiteDB;
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.LiteDb;

public abstract class LiteDbStorage<TData> : LiteDbReadOnlyStorage<TData>, IStorage<TData>
	where TData : class, IIdObject
{
	private const string KeyGroupName = "key";
	private const string ValueGroupName = "value";

	/// <summary>
	/// Reads the index name and value out of the exception message, for example "unique index
	/// 'Code'. The duplicate value is 'A1'" gives key Code and value A1.
	/// </summary>
	private readonly Regex m_duplicateKeyExceptionRegex
		= new Regex("unique index '(?<key>.+)'. The duplicate value is '(?<value>.+)'");

	protected LiteDbStorage(ILiteDbDatabase database)
		: base(database)
	{
	}

	/// <summary>
	/// Returns the record as read back from the database after the insert, not the object passed
	/// in.
	/// </summary>
	public virtual Task<TData> AddAsync(TData data)
	{
		return HandleLiteDbExceptions(async () => {
				await m_collection.InsertAsync(data);
				return await m_collection.FindByIdAsync(data.Id);
			}
		);
	}

	public virtual Task<TData> UpdateAsync(TData data)
	{
		return HandleLiteDbExceptions(async () => {
				await m_collection.UpdateAsync(data);
				return await m_collection.FindByIdAsync(data.Id);
			}
		);
	}

	/// <summary>
	/// Not wrapped, so any LiteException from a delete reaches the caller unchanged.
	/// </summary>
	public virtual Task DeleteAsync(Guid id)
	{
		return m_collection.DeleteAsync(id);
	}

	private async Task<TData> HandleLiteDbExceptions(Func<Task<TData>> operation)
	{
		try {
			return await operation.Invoke();
		}
		catch(LiteException exception) {
			var match = m_duplicateKeyExceptionRegex.Match(exception.Message);
			// Any other LiteException is rethrown as-is, keeping its original stack trace.
			if( !match.Success )
				throw;

			throw new DuplicateKeyException(
				key: match.Groups[KeyGroupName].Value,
				value: match.Groups[ValueGroupName].Value,
				innerExceptionMessage: exception.Message)
				;
		}
	}
}
