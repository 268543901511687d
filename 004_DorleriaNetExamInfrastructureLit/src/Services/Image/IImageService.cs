using System;
using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.Common.Enums;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Image;

/// <summary>
/// Bytes of a catalog image, by the image's Id and the wanted picture.
/// </summary>
public interface IImageService
{
    Task<byte[]> GetImageAsync(Guid id, EImageType imageType);

    byte[] GetImage(Guid id, EImageType imageType);
}
