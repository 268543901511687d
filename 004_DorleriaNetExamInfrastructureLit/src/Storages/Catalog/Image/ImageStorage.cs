using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using LiteDB;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Image;

public class ImageStorage : IImageStorage
{
	private readonly ILiteDbDatabase m_database;

	public ImageStorage(ILiteDbDatabase database)
	{
		m_database = database;
	}

	public Task<byte[]> GetImageAsync(string id)
	{
		var normalizedId = NormalizeId(id);
		return m_database.GetFileAsync(normalizedId);
	}

	public byte[] GetImage(string id)
	{
		var normalizedId = NormalizeId(id);
		return m_database.GetFile(normalizedId);
	}

	/// <summary>
	/// Image ids are stored with a leading "$" and dorleria slashes, so "img\\a.png" becomes
	/// "$img/a.png". A null id throws.
	/// </summary>
	private static string NormalizeId(string id)
	{
		const char validDirectorySeparatorChar = '/';

		var normalizedId
			= "$" + id.Replace('\\', validDirectorySeparatorChar);

		return normalizedId;
	}
}
