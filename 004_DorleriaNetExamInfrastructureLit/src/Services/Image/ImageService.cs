/*
 * Turns an image id and a size choice into stored image bytes. The catalogizer supplies the image
 * record, the switch picks its large or preview file name, and image storage reads the file with
 * that name. The async and blocking methods follow the same two steps.
 */
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Image;
using System;
using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Image;

public class ImageService : IImageService
{
    private readonly IImageStorage m_imageStorage;
    private readonly ICatalogizer m_catalogizer;

    public ImageService(
        ICatalogizer catalogizer,
        IImageStorage imageStorage)
    {
        m_catalogizer = catalogizer;
        m_imageStorage = imageStorage;
    }

    public async Task<byte[]> GetImageAsync(Guid id, EImageType imageType)
    {
        var image = await m_catalogizer.GetCatalogImageInfoDataByIdAsync(id);

        // Any value other than Large or Preview throws here, with the enum value's name as the
        // parameter name, before storage is read.
        var path = imageType switch
        {
            EImageType.Large => image.LargeName,
            EImageType.Preview => image.PreviewName,
            _ => throw new ArgumentOutOfRangeException(imageType.ToString())
        };

        return await m_imageStorage.GetImageAsync(path);
    }

    public byte[] GetImage(Guid id, EImageType imageType)
    {
        var image = m_catalogizer.GetCatalogImageInfoDataById(id);

        // Same mapping as the async path, so keep the two in step.
        var path = imageType switch
        {
            EImageType.Large => image.LargeName,
            EImageType.Preview => image.PreviewName,
            _ => throw new ArgumentOutOfRangeException(imageType.ToString())
        };

        return m_imageStorage.GetImage(path);
    }
}
