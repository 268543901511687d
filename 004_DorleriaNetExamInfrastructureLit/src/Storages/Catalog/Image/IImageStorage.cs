using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Image;

/// <summary>
/// Image files of the catalog by their stored name.
/// </summary>
public interface IImageStorage
{
    Task<byte[]> GetImageAsync(string id);

    byte[] GetImage(string id);
}
