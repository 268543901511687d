using System;
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    /// <summary>
    /// The ticket category service.
    /// </summary>
    public class TicketCategoryService : ServiceBase<IRepository<TicketCategory>, TicketCategory>, ITicketCategoryService
    {
        #region Public methods

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="repository">Repository for ticket category.</param>
        /// <param name="unitOfWork">Unit of work for ticket category</param>
        public TicketCategoryService(IRepository<TicketCategory> repository, IUnitOfWork unitOfWork) : base(repository, unitOfWork)
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets all category list except Опасные грузы (ОГ.).
        /// </summary>
        /// <returns>The list of ticket category.</returns>
        private IEnumerable<TicketCategory> GetCustomCategoryListInternal()
        {
            // Categories whose names start with either prefix are left out. The rest are ordered
            // by their ordinal number.
            return SelectAll().Where(x => !x.Name.StartsWith("Опасные грузы") && !x.Name.StartsWith("ОГ.")).OrderBy(x => x.OrdinalNum);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Gets all category list except Опасные грузы (ОГ.).
        /// </summary>
        /// <returns>The list of ticket category.</returns>
        public List<TicketCategory> GetCustomCategoryList()
        {
            var query = GetCustomCategoryListInternal();
            return query.ToList();
        }

        /// <summary>
        /// Gets ticket category by id.
        /// </summary>
        /// <param name="id">Identity of category.</param>
        /// <returns>Ticket category.</returns>
        public TicketCategory GetCustomCategoryById(Guid id)
        {
            // A category left out by the name filter is not found here even when its id exists, so
            // the result is null.
            return GetCustomCategoryListInternal().FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Gets ticket category by category name.
        /// </summary>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns>Ticket entity category.</returns>
        public TicketCategory GetByName(string categoryName)
        {
            // The name match ignores case by the current culture, and this search also finds the
            // categories the other methods leave out. A query cannot compare by culture, so the
            // few categories are compared in memory.
            return SelectAll().AsEnumerable().FirstOrDefault(x =>
                string.Equals(x.Name, categoryName, StringComparison.CurrentCultureIgnoreCase));
        }

        #endregion
    }
}
