/*
 * Declares read access to the catalog, mostly as methods returning tasks, with synchronous forms
 * of a few of them and of the category pack list. Themes and tickets share the type
 * CatalogLeafGroup, and many lookups of them, and of questions within them, are scoped by a
 * category pack id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer
{
    /// <summary>
    /// The official catalog: category packs, their tickets and themes, questions and images.
    /// </summary>
    public interface ICatalogizer
    {
        Task<IReadOnlyList<CatalogGroup>> GetGroupsByStableIdListAsync(IReadOnlyList<Guid> idList);

        Task<CatalogGroup> GetGroupByNameAsync(string name);

        /// <summary>
        /// categoryInLeafGroup may be left out or passed as null.
        /// </summary>
        Task<IReadOnlyList<CatalogLeafGroup>> GetLeafGroupByStableIdListAsync(IReadOnlyList<Guid> idList, IDictionary<Guid, HashSet<Guid>>? categoryInLeafGroup = null);

        Task<CatalogLeafGroup> GetLeafGroupByIdAsync(Guid id, IDictionary<Guid, HashSet<Guid>>? categoryInLeafGroup = null);

        Task<IReadOnlyList<CatalogLeafGroup>> GetThemeListAsync(Guid categoryPackId);

        Task<IReadOnlyList<CatalogLeafGroup>> GetThemeListAsync();

        Task<IReadOnlyList<CatalogLeafGroup>> GetTicketListAsync(Guid categoryPackId);

        /// <summary>
        /// A theme is found either by its number within a pack or by its own id; a ticket here only
        /// by its number within a pack.
        /// </summary>
        Task<CatalogLeafGroup> GetThemeAsync(Guid categoryPackId, int themeNum);

        Task<CatalogLeafGroup> GetThemeAsync(Guid themeId);

        Task<CatalogLeafGroup> GetTicketAsync(Guid categoryPackId, int ticketNum);

        IReadOnlyList<CatalogGroup> GetCategoryPackList();

        Task<CatalogQuestion> GetQuestionByIdAsync(Guid id);

        /// <summary>
        /// Questions, groups and image info each have lookups by id and by stable id, kept as
        /// separate methods.
        /// </summary>
        Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByIdListAsync(IReadOnlyList<Guid> idList);

        Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByStableIdListAsync(IReadOnlyList<Guid> idList);

        Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByThemeIdAsync(Guid categoryPackId, Guid themeId);

        Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByTicketIdAsync(Guid ticketId);

        IReadOnlyList<CatalogQuestion> GetQuestionListByTicketId(Guid ticketId);

        Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByLeafGroupIdAsync(Guid categoryPackId, Guid leafGroupId);

        Task<CatalogLeafGroup> GetThemeByQuestionIdAsync(Guid categoryPackId, Guid questionId);

        CatalogLeafGroup GetThemeByQuestionId(Guid categoryPackId, Guid questionId);

        Task<IReadOnlyList<CatalogLeafGroup>> GetThemeListByQuestionIdListAsync(Guid categoryPackId, IReadOnlyList<Guid> questionIdList);

        Task<CatalogLeafGroup> GetTicketByQuestionIdAsync(Guid categoryPackId, Guid questionId);

        Task<CatalogImageInfo> GetCatalogImageInfoDataByStableIdAsync(Guid stableId);

        Task<CatalogImageInfo> GetCatalogImageInfoDataByIdAsync(Guid id);

        CatalogImageInfo GetCatalogImageInfoDataById(Guid id);

        /// <summary>
        /// Maps a list of image info ids to a list of image ids.
        /// </summary>
        Task<IReadOnlyList<Guid>> GetImageIdListByImageInfoIdListListAsync(IReadOnlyList<Guid> imageInfoIdList);

        /// <summary>
        /// The question's name comes back as a string, looked up within the given pack.
        /// </summary>
        Task<string> GetQuestionNameByIdAsync(Guid categoryPackId, Guid questionId);
    }
}
