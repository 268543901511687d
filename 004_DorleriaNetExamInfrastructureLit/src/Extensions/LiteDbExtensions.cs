using System.Collections.Generic;
using System.Threading.Tasks;
using LiteDB;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Extensions;

/// <summary>
/// Task forms of LiteDB's calls. LiteDB works synchronously, so each call runs at once and its
/// result comes in a completed task, as LiteDbDatabaseBase.GetFileAsync does: a caller that
/// blocks on the task (the catalogizer's constructor) cannot deadlock.
/// </summary>
public static class LiteDbExtensions
{
    public static Task<T> FirstOrDefaultAsync<T>(this ILiteQueryable<T> queryable)
    {
        return Task.FromResult(queryable.FirstOrDefault());
    }

    public static Task<List<T>> ToListAsync<T>(this ILiteQueryable<T> queryable)
    {
        return Task.FromResult(queryable.ToList());
    }

    public static Task<T> FindByIdAsync<T>(this ILiteCollection<T> collection, BsonValue id)
    {
        return Task.FromResult(collection.FindById(id));
    }

    public static Task<IEnumerable<T>> FindAllAsync<T>(this ILiteCollection<T> collection)
    {
        return Task.FromResult(collection.FindAll());
    }

    public static Task<BsonValue> InsertAsync<T>(this ILiteCollection<T> collection, T entity)
    {
        return Task.FromResult(collection.Insert(entity));
    }

    public static Task<bool> UpdateAsync<T>(this ILiteCollection<T> collection, T entity)
    {
        return Task.FromResult(collection.Update(entity));
    }

    public static Task<bool> DeleteAsync<T>(this ILiteCollection<T> collection, BsonValue id)
    {
        return Task.FromResult(collection.Delete(id));
    }
}
