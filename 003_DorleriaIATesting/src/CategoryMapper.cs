/*
 * Translates between ticket category names, their localized names and category ids. It caches
 * name-to-id pairs in a dictionary whose keys compare case-insensitively under the current
 * culture, so repeated lookups skip the service. GetCategoryByName checks the cache first; on a
 * miss it localizes the name and asks the service by that localized name. The GetCategoryName
 * overloads scan the cache by id and, on a miss, localize the entity's name and store it. Writes
 * lock the dictionary; reads do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Annotations;

namespace Dorleria.IA_Testing
{
    [UsedImplicitly]
    internal class CategoryMapper
    {
        private readonly ITicketCategoryService m_ticketCategoryService;

        /// <summary>
        /// "Rescue" and "RESCUE" are one key here; comparison follows the culture of the calling
        /// thread.
        /// </summary>
        private readonly Dictionary<string, Guid> m_mapping = 
            new Dictionary<string, Guid>(StringComparer.CurrentCultureIgnoreCase);

        public CategoryMapper(ITicketCategoryService ticketCategoryService)
        {
            m_ticketCategoryService = ticketCategoryService;
        }

        public TicketCategory GetCategoryByName(string categoryName)
        {
            Guid categoryId;
            // Only the id is cached, so a hit still calls the service's Get, and the entity
            // returned always comes from the service.
            if (m_mapping.TryGetValue(categoryName, out categoryId))
            {
                return m_ticketCategoryService.Get(categoryId);
            }

            // On a miss both the service query and the new cache key use the localized name, not
            // the caller's argument.
            categoryName = GetLocalizableName(categoryName);

            var realCategory = m_ticketCategoryService.GetByName(categoryName);
            // A null result is not cached, so an unknown name reaches the service again on every
            // call.
            if (realCategory != null)
            {
                lock (m_mapping)
                {
                    m_mapping[categoryName] = realCategory.Id;
                }
            }

            return realCategory;
        }

        public string GetCategoryName(TicketCategory category)
        {
            // With no match FirstOrDefault gives a default pair whose Key is null, which the check
            // below treats as a miss. If several names map to one id, the first one met in
            // enumeration order wins.
            string result =
                m_mapping.FirstOrDefault(x => x.Value == category.Id)
                         .Key;

            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }

            result = GetLocalizableName(category.Name);

            lock (m_mapping)
            {
                // Storing both the localized and the raw name lets a later GetCategoryByName hit
                // the cache with either spelling.
                m_mapping[result] = category.Id;

                if (result != category.Name)
                {
                    m_mapping[category.Name] = category.Id;
                }
            }

            return result;
        }

        public string GetCategoryName(TransportCategoryPack categoryPack)
        {
            if (categoryPack == null)
            {
                return string.Empty;
            }

            string result =
                m_mapping.FirstOrDefault(x => x.Value == categoryPack?.Id).Key;

            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }

            result = GetLocalizableName(categoryPack.Name);

            lock (m_mapping)
            {
                m_mapping[result] = categoryPack.Id;
                // Returning here leaves the lock, because the lock statement releases it on any
                // exit.
                if (result == categoryPack.Name)
                {
                    return result;
                }
                if (categoryPack.Name != null)
                {
                    m_mapping[categoryPack.Name] = categoryPack.Id;
                }
            }

            return result;
        }

        public string GetCategoryName(Guid id)
        {
            string result =
                m_mapping.FirstOrDefault(x => x.Value == id).Key;

            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }

            // An id not yet cached is looked up; an unknown id gives null.
            result = m_ticketCategoryService.Get(id)?.Name;
            if (result == null)
            {
                return null;
            }

            result = GetLocalizableName(result);

            lock (m_mapping)
            {
                // Only the localized name is stored here, unlike the other two GetCategoryName
                // overloads, which may also store the raw name.
                m_mapping[result] = id;
            }

            return result;
        }

        internal static string GetLocalizableName(string categoryName)
        {
            // The lookup key is "Category." followed by the raw name, and the raw name is passed
            // as the fallback value.
            return Language.Instance.Get("Category." + categoryName, categoryName);
        }
    }
}
