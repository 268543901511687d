using System;
using System.Threading.Tasks;
using LiteDB;

namespace Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;

/// <summary>
/// An open LiteDB file: its document collections and its file storage.
/// </summary>
public interface ILiteDbDatabase : IDisposable
{
    ILiteCollection<TData> GetCollection<TData>();

    /// <summary>
    /// The bytes of a file in the database's file storage; an unknown id throws.
    /// </summary>
    byte[] GetFile(string id);

    Task<byte[]> GetFileAsync(string id);
}
