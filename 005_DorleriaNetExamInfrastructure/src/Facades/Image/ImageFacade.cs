/*
 * Fetches image bytes and lists of image ids from two stores: an EF user database of images and
 * question categories, and a LiteDB catalogue of themes, questions and image info. Byte lookups
 * try the user database first and fall back to the LiteDB image service only when it returns no
 * bytes. A failure in either lookup is logged and turned into null. Id lookups go through the
 * catalogue by theme id, or through the user categories by theme name. Calls share no state beyond
 * the injected services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Image;
using Dorleria.Toolkit.Extensions;
using NLog;

namespace Dorleria.NetExam.Infrastructure.Facades.Image
{
    public class ImageFacade: IImageFacade
    {
        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();
        private readonly IImageService m_liteDbImageService;
        private readonly IImagesService m_userImagesService;
        private readonly ICatalogizer m_catalogizer;
        private readonly IQuestionCategoryService m_questionCategoryService;
        private readonly IMapper m_mapper;

        public ImageFacade(IImageService liteDbImageService, IImagesService userImagesService, ICatalogizer catalogizer,
            IQuestionCategoryService questionCategoryService, IMapper mapper)
        {
            m_liteDbImageService = liteDbImageService;
            m_userImagesService = userImagesService;
            m_catalogizer = catalogizer;
            m_questionCategoryService = questionCategoryService;
            m_mapper = mapper;
        }

        /// <summary>
        /// Both lookups run inside one try block, so an exception from the user store also skips
        /// the LiteDB fallback, and the method returns null.
        /// </summary>
        public async Task<byte[]> GetImageAsync(Guid id, EImageType imageType)
        {
            //получаем по идентификтаору картинку из БД пользователя
            try
            {
                // The BigImage type selects the large bytes; every other image type selects the
                // small ones.
                var pictureBytes = m_userImagesService.Get(id)
                    .Return(x => imageType == EImageType.BigImage ? x.BigImage : x.SmallImage);
                if (pictureBytes == null)
                {
                    // Reached only when the user database gave no bytes for this id and type.
                    pictureBytes = await m_liteDbImageService.GetImageAsync(id, imageType);
                }

                return pictureBytes;
            }
            catch
            {
                s_logger.Warn($"Картинка {id} не найдена");
            }

            return null;
        }

        /// <summary>
        /// Blocking twin of GetImageAsync, with the same lookup order and the same null-on-failure
        /// rule.
        /// </summary>
        public byte[] GetImage(Guid id, EImageType imageType)
        {
            try
            {
                var pictureBytes = m_userImagesService.Get(id)
                    .Return(x => imageType == EImageType.BigImage ? x.BigImage : x.SmallImage);
                if (pictureBytes == null)
                {
                    pictureBytes = m_liteDbImageService.GetImage(id, imageType);
                }

                return pictureBytes;
            }
            catch
            {
                s_logger.Warn($"Картинка {id} не найдена");
            }

            return null;
        }

        public IReadOnlyList<Guid> GetImageIdListByThemeId(Guid id)
        {
            // Blocks on the async catalogue call. An unknown theme throws instead of returning an
            // empty list.
            var theme = m_catalogizer.GetThemeAsync(id).Result;
            if (theme == null)
            {
                throw new NullReferenceException($"Тема с указанным id {id} не найдена ");
            }

            // A theme with no question list is treated as having no questions.
            var questionList = m_catalogizer.GetQuestionListByStableIdListAsync(theme.QuestionList ?? new List<Guid>()).Result;
            // A question without image info contributes Guid.Empty. For example, three questions
            // with one lacking image info send two real ids and one Guid.Empty to the catalogue.
            return m_catalogizer.GetImageIdListByImageInfoIdListListAsync(
                    questionList.Select(question => question.ImageInfoId ?? Guid.Empty).ToList())
                .Result;
        }

        public IReadOnlyList<Guid> GetUserImageIdListByThemeName(string themeName)
        {
            // Loads each category together with its Images and takes the first category whose name
            // matches exactly.
            var category = m_questionCategoryService.Include(it => it.Images)
                .FirstOrDefault(category => category.Name == themeName);
            if (category != null)
            {
                // Keeps only the images the user owns.
                return category.Images.Where(image => image.IsUserOwner).Select(image => image.Id).ToList();
            }

            s_logger.Warn("не найдены пользовательские картинки в теме " + themeName);
            // An unknown theme name gives an empty list rather than an exception, unlike
            // GetImageIdListByThemeId.
            return Array.Empty<Guid>();
        }

        /// <summary>
        /// The themes of the catalog, under which the library files its images.
        /// </summary>
        public async Task<List<Theme>> GetImageThemeListAsync()
        {
            return m_mapper.Map<List<Theme>>(await m_catalogizer.GetThemeListAsync());
        }
    }
}
