using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.Facades.Ticket
{
    /// <summary>
    /// The official tickets of a category pack, and an instructor's own tickets.
    /// </summary>
    public interface ITicketFacade
    {
        Task<IEnumerable<Common.Data.Ticket>> GetTicketListAsync(Guid transportCategoryPackId);

        Task<IEnumerable<Common.Data.Ticket>> GetUserTicketListAsync(Guid instructorId);

        Task<IEnumerable<Common.Data.Ticket>> GetUserTicketListAsync(string categoryName, Guid instructorId);
    }
}
