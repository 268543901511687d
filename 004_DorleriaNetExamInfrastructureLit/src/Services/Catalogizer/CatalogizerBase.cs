/*
 * Reads a question catalog from read-only storages and maps stored groups, leaf groups, questions
 * and image infos into shared DTOs through AutoMapper. The constructor blocks on an initialization
 * pass. That pass finds the named root group and takes the groups two levels below it as category
 * packs. It then builds in-memory indexes: which leaf groups are themes, which packs each leaf
 * group belongs to, and which question stable ids each pack's tickets contain. Query methods use
 * these indexes to list a pack's themes and tickets, attach owning pack ids to returned leaf
 * groups, and narrow a theme's questions to one pack. Lookups by id or number throw
 * NullReferenceException with a Russian message when nothing matches, while the by-question
 * searches can return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.LiteDB.Extensions;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;
using NLog;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Question;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.LeafGroup;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.ImageInfo;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages;
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer
{
    /// <summary>
    /// Implements ICatalogizer with a protected constructor, so only a derived class can create it,
    /// and that class supplies the two root group names.
    /// </summary>
    public class CatalogizerBase : ICatalogizer
    {
        private readonly ICatalogQuestionReadOnlyStorage m_catalogQuestionStorageReadOnly;
        private readonly ICatalogImageInfoReadOnlyStorage m_imageInfoStorageReadOnly;
        private readonly IMapper m_mapper;
        private readonly ICatalogGroupReadOnlyStorage m_catalogGroupStorageReadOnly;
        private readonly ICatalogLeafGroupReadOnlyStorage m_catalogLeafGroupStorageReadOnly;
        /// <summary>
        /// Name of the group whose grandchildren are taken as category packs during initialization.
        /// </summary>
        private readonly string m_rootGroupName;
        /// <summary>
        /// Name of the group whose child leaf groups the parameterless GetThemeListAsync returns.
        /// </summary>
        private readonly string m_themeRootGroupName;
        
        private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Packs loaded at initialization and matched by Id in GetCategoryPack. It stays empty when
        /// the root group is not found or loading fails, and then every pack lookup throws.
        /// </summary>
        private IReadOnlyCollection<CatalogGroup> m_categoryPackGroupList = Array.Empty<CatalogGroup>();
        /// <summary>
        /// Stable ids of every leaf group listed directly under a pack;
        /// GetQuestionListByLeafGroupIdAsync uses it to decide whether a leaf group's questions
        /// must be narrowed to a pack.
        /// </summary>
        private readonly HashSet<Guid> m_themeStableIdList = new HashSet<Guid>();
        /// <summary>
        /// Keyed by pack Id, not stable id, and holding question stable ids. A key is added only
        /// for packs that have at least one ticket leaf group, so GetQuestionListByThemeAsync
        /// throws KeyNotFoundException for any other pack.
        /// </summary>
        private readonly IDictionary<Guid, HashSet<Guid>> m_questionStableIdListInCategory = new Dictionary<Guid, HashSet<Guid>>();
        /// <summary>
        /// Maps a leaf group stable id to the Ids of every pack that lists it as a theme or ticket;
        /// a leaf group listed under packs A and B holds both A and B.
        /// </summary>
        private readonly IDictionary<Guid, HashSet<Guid>> m_categoryInLeafGroup = new Dictionary<Guid, HashSet<Guid>>();
        
        
        protected CatalogizerBase(string rootGroupName, string themeRootGroupName, ICatalogGroupReadOnlyStorage catalogGroupStorageReadOnly, ICatalogLeafGroupReadOnlyStorage catalogLeafGroupStorageReadOnly, ICatalogQuestionReadOnlyStorage catalogQuestionStorageReadOnly, ICatalogImageInfoReadOnlyStorage imageInfoStorageReadOnly, IMapper mapper)
        {
            m_catalogGroupStorageReadOnly = catalogGroupStorageReadOnly;
            m_catalogLeafGroupStorageReadOnly = catalogLeafGroupStorageReadOnly;
            m_mapper = mapper;
            m_catalogQuestionStorageReadOnly = catalogQuestionStorageReadOnly;
            m_imageInfoStorageReadOnly = imageInfoStorageReadOnly;
            m_rootGroupName = rootGroupName;
            m_themeRootGroupName = themeRootGroupName;

            // The indexes must be filled before any query runs, hence the synchronous wait.
            // Failures inside are logged rather than rethrown, so construction still completes,
            // possibly with empty or partial indexes.
            InitializeCatalogAsync().Wait();
        }
        
        public async Task<IReadOnlyList<CatalogGroup>> GetGroupsByStableIdListAsync(IReadOnlyList<Guid> idList)
        {
            // Maps whatever list the storage returns; order and the handling of unknown ids come
            // from the storage.
            return m_mapper.Map<IReadOnlyList<CatalogGroup>>(await m_catalogGroupStorageReadOnly.GetListByStableIdListAsync(idList));
        }

        public async Task<CatalogGroup> GetGroupByNameAsync(string name)
        {
            return m_mapper.Map<CatalogGroup>(await m_catalogGroupStorageReadOnly.GetGroupByNameAsync(name));
        }

        /// <summary>
        /// When categoryInLeafGroup is passed, each result carries the pack ids recorded for its
        /// stable id; without it every result gets an empty list.
        /// </summary>
        public async Task<IReadOnlyList<CatalogLeafGroup>> GetLeafGroupByStableIdListAsync(IReadOnlyList<Guid> idList, IDictionary<Guid, HashSet<Guid>>? categoryInLeafGroup = null)
        {
            return (await m_catalogLeafGroupStorageReadOnly.GetListByStableIdListAsync(idList)).Select(group => ConvertToCatalogLeafGroup(group, categoryInLeafGroup)).ToArray();
        }
        
        
        /// <summary>
        /// Synchronous form of GetLeafGroupByStableIdListAsync, used by GetThemeList.
        /// </summary>
        private IReadOnlyList<CatalogLeafGroup> GetLeafGroupByStableIdList(IReadOnlyList<Guid> idList, IDictionary<Guid, HashSet<Guid>>? categoryInLeafGroup = null)
        {
            return m_catalogLeafGroupStorageReadOnly.GetListByStableIdList(idList).Select(group => ConvertToCatalogLeafGroup(group, categoryInLeafGroup)).ToArray();
        }

        /// <summary>
        /// Looks up by record Id rather than stable id and throws when storage has no such leaf
        /// group.
        /// </summary>
        public async Task<CatalogLeafGroup> GetLeafGroupByIdAsync(Guid id, IDictionary<Guid, HashSet<Guid>>? categoryInLeafGroup = null)
        {
            var result = await m_catalogLeafGroupStorageReadOnly.GetAsync(id);
            if (ReferenceEquals(result, null))
            {
                throw new NullReferenceException($"Запрошенная подгруппа {id} не доступна из используемого каталога.");
            }

            return ConvertToCatalogLeafGroup(result, categoryInLeafGroup);
        }

        /// <summary>
        /// Synchronous form of GetLeafGroupByIdAsync, used by GetQuestionListByTicketId.
        /// </summary>
        private CatalogLeafGroup GetLeafGroupById(Guid id, IDictionary<Guid, HashSet<Guid>>? categoryInLeafGroup = null)
        {
            var result = m_catalogLeafGroupStorageReadOnly.Get(id);
            if (ReferenceEquals(result, null))
            {
                throw new NullReferenceException($"Запрошенная подгруппа {id} не доступна из используемого каталога.");
            }

            return ConvertToCatalogLeafGroup(result, categoryInLeafGroup);
        }

        /// <summary>
        /// Looks up by stable id and maps without attaching pack ids; initialization uses it only
        /// to read a ticket's question list.
        /// </summary>
        private async Task<CatalogLeafGroup> GetLeafGroupByStableIdAsync(Guid stableId)
        {
            return m_mapper.Map<CatalogLeafGroup>(await m_catalogLeafGroupStorageReadOnly.GetByStableId(stableId));
        }

        /// <summary>
        /// The mapped record is copied with `with`, so TransportCategoryPackIdList is always set.
        /// It is an empty array when no map is given or the stable id has no entry.
        /// </summary>
        private CatalogLeafGroup ConvertToCatalogLeafGroup(LeafGroup leafGroup, IDictionary<Guid, HashSet<Guid>>? categoryInLeafGroup = null)
        {
            HashSet<Guid> transportCategoryInLeafGroup;
            if (ReferenceEquals(categoryInLeafGroup, null) || !categoryInLeafGroup.TryGetValue(leafGroup.StableId, out transportCategoryInLeafGroup))
            {
                transportCategoryInLeafGroup = new HashSet<Guid>();
            }

            return m_mapper.Map<CatalogLeafGroup>(leafGroup) with { TransportCategoryPackIdList = transportCategoryInLeafGroup.ToArray() };
        }

        /// <summary>
        /// A pack's themes are the leaf groups listed directly on the pack group, returned with
        /// their pack ids; an unknown pack Id throws inside GetCategoryPack.
        /// </summary>
        public async Task<IReadOnlyList<CatalogLeafGroup>> GetThemeListAsync(Guid categoryPackId)
        {
            var category = GetCategoryPack(categoryPackId);
            return category.ChildLeafGroups is null ? Array.Empty<CatalogLeafGroup>() : await GetLeafGroupByStableIdListAsync(category.ChildLeafGroups, m_categoryInLeafGroup);
        }

        /// <summary>
        /// Synchronous twin of GetThemeListAsync(Guid), used by GetThemeByQuestionId.
        /// </summary>
        private IReadOnlyList<CatalogLeafGroup> GetThemeList(Guid categoryPackId)
        {
            var category = GetCategoryPack(categoryPackId);
            return category.ChildLeafGroups is null ? Array.Empty<CatalogLeafGroup>() : GetLeafGroupByStableIdList(category.ChildLeafGroups, m_categoryInLeafGroup);
        }

        /// <summary>
        /// Themes under the theme root group come back without pack ids, since no map is passed.
        /// </summary>
        public async Task<IReadOnlyList<CatalogLeafGroup>> GetThemeListAsync()
        {
            var themeIdList = (await GetGroupByNameAsync(m_themeRootGroupName)).ChildLeafGroups.Select(id => id).ToList();

            return await GetLeafGroupByStableIdListAsync(themeIdList);
        }
        
        public async Task<IReadOnlyList<CatalogLeafGroup>> GetTicketListAsync(Guid categoryPackId)
        {
            var category = GetCategoryPack(categoryPackId);
            if (ReferenceEquals(category, null))
            {
                throw new NullReferenceException($"Не найден набор категорий: {categoryPackId}");
            }
            // Only the first child group returned for the pack is read as its ticket group,
            // whereas initialization indexes leaf groups from every child group.
            var ticketGroup = category.ChildGroups is null ? null : (await GetGroupsByStableIdListAsync(category.ChildGroups)).FirstOrDefault();
            if (ReferenceEquals(ticketGroup, null))
            {
                throw new NullReferenceException($"Не найдены билеты для категории: {categoryPackId}");

            }
            return ticketGroup.ChildLeafGroups is null ? Array.Empty<CatalogLeafGroup>() : await GetLeafGroupByStableIdListAsync(ticketGroup.ChildLeafGroups, m_categoryInLeafGroup);
        }
        
        public async Task<CatalogLeafGroup> GetThemeAsync(Guid categoryPackId, int themeNum)
        {
            // The theme number is the text before the first dot of the name: "12. Signs" and "12"
            // both parse to 12. Names without a numeric prefix never match.
            var result = (await GetThemeListAsync(categoryPackId)).FirstOrDefault(t => int.TryParse(t.Name?.Split('.')?.First(), out int num) && num == themeNum);
            if (ReferenceEquals(result, null))
            {
                throw new NullReferenceException($"Не найдена тема под номером {themeNum} в категории {categoryPackId}");
            }

            return result;
        }
        
        public Task<CatalogLeafGroup> GetThemeAsync(Guid themeId)
        {
            return GetLeafGroupByIdAsync(themeId, m_categoryInLeafGroup);
        }

        public async Task<CatalogLeafGroup> GetTicketAsync(Guid categoryPackId, int ticketNum)
        {
            // ticketNum is a 1-based position in the ticket list, so 3 reads index 2. A value of
            // 0, a negative one, or one past the count yields null and throws below.
            var result = (await GetTicketListAsync(categoryPackId)).ElementAtOrDefault(ticketNum - 1);
            if (ReferenceEquals(result, null))
            {
                throw new NullReferenceException($"Не найден билет под номером {ticketNum} в категории {categoryPackId}");
            }

            return result;
        }
        
        public IReadOnlyList<CatalogGroup> GetCategoryPackList()
        {
            // Returns a copy so callers cannot alter the cached pack list.
            return m_categoryPackGroupList.ToArray();
        }

        public async Task<CatalogQuestion> GetQuestionByIdAsync(Guid id)
        {
            return m_mapper.Map<CatalogQuestion>(await m_catalogQuestionStorageReadOnly.GetAsync(id));
        }
        
        public async Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByIdListAsync(IReadOnlyList<Guid> idList)
        {
            return m_mapper.Map<IReadOnlyList<CatalogQuestion>>(await m_catalogQuestionStorageReadOnly.GetListAsync(idList));
        }

        public async Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByStableIdListAsync(IReadOnlyList<Guid> idList)
        {
            return m_mapper.Map<IReadOnlyList<CatalogQuestion>>(await m_catalogQuestionStorageReadOnly.GetListByStableIdListAsync(idList));
        }
        
        /// <summary>
        /// The theme's questions are narrowed to those that appear in the given pack's tickets.
        /// </summary>
        public async Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByThemeIdAsync(Guid categoryPackId, Guid themeId)
        {
            var leaf = await GetLeafGroupByIdAsync(themeId);
            if (ReferenceEquals(leaf, null))
            {
                throw new NullReferenceException($"Не найдена тема: {themeId}");
            }

            return await GetQuestionListByThemeAsync(categoryPackId, leaf);
        }
        

        /// <summary>
        /// Ticket questions are returned by stable id as listed, with no pack filtering.
        /// </summary>
        public async Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByTicketIdAsync(Guid ticketId)
        {
            var leaf = await GetLeafGroupByIdAsync(ticketId);
            if (ReferenceEquals(leaf, null))
            {
                throw new NullReferenceException($"Не найден билет: {ticketId}");
            }

            return m_mapper.Map<IReadOnlyList<CatalogQuestion>>(await m_catalogQuestionStorageReadOnly.GetListByStableIdListAsync(leaf.QuestionList));
        }
        
        /// <summary>
        /// Synchronous form of GetQuestionListByTicketIdAsync.
        /// </summary>
        public IReadOnlyList<CatalogQuestion> GetQuestionListByTicketId(Guid ticketId)
        {
            var leaf = GetLeafGroupById(ticketId);
            if (ReferenceEquals(leaf, null))
            {
                throw new NullReferenceException($"Не найден билет: {ticketId}");
            }

            return m_mapper.Map<IReadOnlyList<CatalogQuestion>>(m_catalogQuestionStorageReadOnly.GetListByStableIdList(leaf.QuestionList));
        }

        public async Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByLeafGroupIdAsync(Guid categoryPackId, Guid leafGroupId)
        {
            var leaf = await GetLeafGroupByIdAsync(leafGroupId);
            if (ReferenceEquals(leaf, null))
            {
                throw new NullReferenceException($"Не найдена подгруппа: {leafGroupId}");
            }

            // Leaf groups registered as themes are narrowed to the pack; any other leaf group,
            // such as a ticket, returns all of its questions.
            if (m_themeStableIdList.Contains(leaf.StableId))
            {
                return await GetQuestionListByThemeAsync(categoryPackId, leaf);
            }
            
            return m_mapper.Map<IReadOnlyList<CatalogQuestion>>(await m_catalogQuestionStorageReadOnly.GetListByStableIdListAsync(leaf.QuestionList));
        }
        
        /// <summary>
        /// The question is found by Id, but themes list stable ids, so its StableId is the value
        /// searched for. Returns null when no theme of the pack holds it.
        /// </summary>
        public async Task<CatalogLeafGroup> GetThemeByQuestionIdAsync(Guid categoryPackId, Guid questionId)
        {
            var question = await GetCatalogQuestionDataAsync(questionId);
            return (await GetThemeListAsync(categoryPackId)).FirstOrDefault(t => t.QuestionList is not null && t.QuestionList.Contains(question.StableId));
        }
        
        public CatalogLeafGroup GetThemeByQuestionId(Guid categoryPackId, Guid questionId)
        {
            var question = GetCatalogQuestionData(questionId);
            return GetThemeList(categoryPackId).FirstOrDefault(t => t.QuestionList is not null && t.QuestionList.Contains(question.StableId));
        }
        
        public async Task<IReadOnlyList<CatalogLeafGroup>> GetThemeListByQuestionIdListAsync(Guid categoryPackId, IReadOnlyList<Guid> questionIdList)
        {
            var questionList = await GetCatalogQuestionDataListAsync(questionIdList);
            var questionStableIdList = questionList.Select(data => data.StableId).ToList();

            // Keeps each theme of the pack that holds at least one of the requested questions. Any
            // requested id not found throws first, in GetCatalogQuestionDataListAsync.
            return (await GetThemeListAsync(categoryPackId)).Where(t => t.QuestionList is not null && t.QuestionList.Any(questionStableIdList.Contains)).Distinct().ToArray();
        }
        
        /// <summary>
        /// Returns the first ticket of the pack holding the question, or null when none does.
        /// </summary>
        public async Task<CatalogLeafGroup> GetTicketByQuestionIdAsync(Guid categoryPackId, Guid questionId)
        {
            var question = await GetCatalogQuestionDataAsync(questionId);
            return (await GetTicketListAsync(categoryPackId)).FirstOrDefault(t => t.QuestionList is not null && t.QuestionList.Contains(question.StableId));
        }

        public async Task<CatalogImageInfo> GetCatalogImageInfoDataByStableIdAsync(Guid stableId)
        {
            // Looked up by stable id, unlike the two Id-based methods below.
            var data = await m_imageInfoStorageReadOnly.GetByStableId(stableId);

            if (ReferenceEquals(data, null))
            {
                throw new NullReferenceException($"Не найдена информация по изображению: {stableId}");
            }

            return m_mapper.Map<CatalogImageInfo>(data);
        }
        
        public async Task<CatalogImageInfo> GetCatalogImageInfoDataByIdAsync(Guid id)
        {
            var data = await m_imageInfoStorageReadOnly.GetById(id);

            return data is not null ? m_mapper.Map<CatalogImageInfo>(data) : throw new NullReferenceException($"Не найдена информация по изображению: {id}");
        }
        
        public CatalogImageInfo GetCatalogImageInfoDataById(Guid id)
        {
            var data = m_imageInfoStorageReadOnly.Get(id);

            if (ReferenceEquals(data, null))
            {
                throw new NullReferenceException($"Не найдена информация по изображению: {id}");
            }

            return m_mapper.Map<CatalogImageInfo>(data);
        }

        public async Task<IReadOnlyList<Guid>> GetImageIdListByImageInfoIdListListAsync(IReadOnlyList<Guid> imageInfoIdList)
        {
            // Projects each image info the storage returns to its Id.
            return (await m_imageInfoStorageReadOnly.GetListAsync(imageInfoIdList)).Select(image => image.Id).ToArray();
        }
        
        public async Task<string> GetQuestionNameByIdAsync(Guid categoryPackId, Guid questionId)
        {
            var question = await GetCatalogQuestionDataAsync(questionId);
            var ticket = (await GetTicketListAsync(categoryPackId)).FirstOrDefault(t => t.QuestionList is not null && t.QuestionList.Contains(question.StableId));
            if (ReferenceEquals(ticket, null))
            {
                throw new NullReferenceException($"Не найден билет, содержащий вопрос: {questionId}");
            }

            // The label uses the ticket name and the 1-based position: ticket "5" with the
            // question at index 2 gives "Б5 В3".
            var num = ticket.QuestionList.IndexOf(question.StableId);
            return $"Б{ticket.Name} В{num + 1}";
        }
        
        private CatalogGroup GetCategoryPack(Guid categoryPackId)
        {
            // Searches only the packs cached at initialization and makes no storage call.
            return m_categoryPackGroupList.FirstOrDefault(c => c.Id == categoryPackId) ?? throw new NullReferenceException($"Не найдена категория: {categoryPackId}");
        }

        private async Task<Question> GetCatalogQuestionDataAsync(Guid questionId)
        {
            return await m_catalogQuestionStorageReadOnly.GetAsync(questionId) ?? throw new NullReferenceException($"Не найден вопрос: {questionId}");
        }
        
        private Question GetCatalogQuestionData(Guid questionId)
        {
            return m_catalogQuestionStorageReadOnly.Get(questionId) ?? throw new NullReferenceException($"Не найден вопрос: {questionId}");
        }
        
        private async Task<IEnumerable<Question>> GetCatalogQuestionDataListAsync(IReadOnlyList<Guid> questionIdList)
        {
            var questionList = await m_catalogQuestionStorageReadOnly.GetListAsync(questionIdList);
            // Any count mismatch throws, and the message lists the requested ids that no returned
            // question has as Id.
            if (questionList.Count != questionIdList.Count)
            {
                throw new NullReferenceException("Не найдены вопросы: " + string.Join(",",questionIdList.Where(id => !questionList.Any(q => q.Id == id))));
            }
            return questionList;
        }
        
        private async Task<IReadOnlyList<CatalogQuestion>> GetQuestionListByThemeAsync(Guid categoryPackId, CatalogLeafGroup theme)
        {
            var category = GetCategoryPack(categoryPackId);
            // Keeps the theme's order and drops questions outside the pack's tickets. Theme [q1,
            // q2, q3] with pack tickets holding q1 and q3 gives [q1, q3].
            var categoryQuestionList = theme.QuestionList.Where(stableId => m_questionStableIdListInCategory[category.Id].Contains(stableId)).ToList();
            return m_mapper.Map<IReadOnlyList<CatalogQuestion>>(await m_catalogQuestionStorageReadOnly.GetListByStableIdListAsync(categoryQuestionList));
        }

        private async Task InitializeCatalogAsync()
        {
            try
            {
                // Without the root group the indexes stay empty and no error is logged.
                var rootGroup = await GetGroupByNameAsync(m_rootGroupName);
                if (ReferenceEquals(rootGroup, null))
                    return;

                // Packs are the grandchildren of the root. Root R with children G1 {P1, P2} and G2
                // {P3} yields P1, P2 and P3; children without ChildGroups add nothing.
                var categoryPackIdList = rootGroup.ChildGroups is null
                    ? Array.Empty<Guid>()
                    : (from @group in await GetGroupsByStableIdListAsync(rootGroup.ChildGroups) where !ReferenceEquals(@group.ChildGroups, null) select @group.ChildGroups).SelectMany(_ => _).ToArray();

                IReadOnlyCollection<CatalogGroup> categoryPackGroupList = await GetGroupsByStableIdListAsync(categoryPackIdList);

                // Assigned before indexing, so a failure in the loop below leaves the packs listed
                // but their indexes incomplete.
                m_categoryPackGroupList = categoryPackGroupList;

                // Packs with null ChildGroups are skipped entirely, so their themes are not
                // indexed either.
                foreach (var category in m_categoryPackGroupList.Where(group => !ReferenceEquals(group.ChildGroups, null)))
                {
                    await InitializeLeafGroupsDataAsync(category);
                }
            }
            catch (Exception exception)
            {
                // Every initialization error ends here and is only logged, which leaves the
                // service usable with whatever was built so far.
                s_logger.Error(exception);
            }
        }

        private async Task InitializeLeafGroupsDataAsync(CatalogGroup category)
        {
            // ChildLeafGroups is enumerated without a null check. A null throws, and the catch in
            // InitializeCatalogAsync then stops indexing of the remaining packs.
            foreach (var themeStableId in category.ChildLeafGroups)
            {
                InitializeThemeData(category, themeStableId);
            }

            // Leaf groups of every child group of the pack are indexed as tickets.
            var ticketGroupStableIdList = (from @group in await GetGroupsByStableIdListAsync(category.ChildGroups) where !ReferenceEquals(@group.ChildLeafGroups, null) select @group.ChildLeafGroups)
                .SelectMany(_ => _)
                .ToArray();

            foreach (var ticketStableId in ticketGroupStableIdList)
            {
                await InitializeTicketDataAsync(category, ticketStableId);
            }
        }

        /// <summary>
        /// Marks the stable id as a theme and records the pack as one of its owners; repeating a
        /// pair changes nothing, since both collections are sets.
        /// </summary>
        private void InitializeThemeData(CatalogGroup category, Guid themeStableId)
        {
            m_themeStableIdList.Add(themeStableId);
            //данные по вхождения группы в Категории
            if (!m_categoryInLeafGroup.ContainsKey(themeStableId))
            {
                m_categoryInLeafGroup[themeStableId] = new HashSet<Guid>();
            }
            
            m_categoryInLeafGroup[themeStableId].Add(category.Id);
        }

        /// <summary>
        /// Records the pack as an owner of the ticket and adds the ticket's question stable ids to
        /// the pack's question set.
        /// </summary>
        private async Task InitializeTicketDataAsync(CatalogGroup category, Guid ticketStableId)
        {
            //данные по вхождения группы в Категории
            if (!m_categoryInLeafGroup.ContainsKey(ticketStableId))
            {
                m_categoryInLeafGroup[ticketStableId] = new HashSet<Guid>();
            }
            
            m_categoryInLeafGroup[ticketStableId].Add(category.Id);

            //данные по вхождения вопросов в Категории
            var questionIdList = (await GetLeafGroupByStableIdAsync(ticketStableId)).QuestionList;
            // The key is created even when the ticket has no questions, so later theme filtering
            // for this pack finds an entry, possibly empty.
            if (!m_questionStableIdListInCategory.ContainsKey(category.Id))
            {
                m_questionStableIdListInCategory[category.Id] = new HashSet<Guid>();
            }

            if (questionIdList is not null)
            {
                foreach (var questionStableId in questionIdList)
                {
                    m_questionStableIdListInCategory[category.Id].Add(questionStableId);
                }
            }
        }
    }
}
