/*
 * Gives a picture's bytes by Id and wanted type, in async and blocking forms, the image Ids filed
 * under a theme, and the list of themes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.Common.Enums;

namespace Dorleria.NetExam.Infrastructure.Facades.Image
{
    /// <summary>
    /// Pictures of questions: the user's own images first, then the catalog's.
    /// </summary>
    public interface IImageFacade
    {
        Task<byte[]> GetImageAsync(Guid id, EImageType imageType);

        byte[] GetImage(Guid id, EImageType imageType);

        IReadOnlyList<Guid> GetImageIdListByThemeId(Guid id);

        /// <summary>
        /// Matches the theme by its name, not its Id, and lists only user images.
        /// </summary>
        IReadOnlyList<Guid> GetUserImageIdListByThemeName(string themeName);

        Task<List<Theme>> GetImageThemeListAsync();
    }
}
