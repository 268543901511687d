/*
 * Ticket category service contract that adds lookup by name, a list of custom categories, and
 * lookup of one custom category by id.
 */
using System;
using System.Collections.Generic;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface ITicketCategoryService : IService<TicketCategory>
    {
        List<TicketCategory> GetCustomCategoryList();
        TicketCategory GetCustomCategoryById(Guid id);
        TicketCategory GetByName(string categoryName);
    }
}
