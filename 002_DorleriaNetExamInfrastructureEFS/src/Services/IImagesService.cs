/*
 * Image service contract that adds lookup by one name or by many, and LoadSmallImages, which
 * returns image ids each paired with a byte array.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IImagesService : IService<Image>
    {
        IEnumerable<Tuple<Guid, byte[]>> LoadSmallImages(IEnumerable<Guid> imagesToLoad);
        Image GetByName(string name);
        IEnumerable<Image> GetByNames(IEnumerable<string> names);
    }
}
