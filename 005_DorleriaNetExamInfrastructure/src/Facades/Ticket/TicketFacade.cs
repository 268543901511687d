using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;

namespace Dorleria.NetExam.Infrastructure.Facades.Ticket
{
    /// <summary>
    /// Lists the official tickets of a category pack from the catalogue, and an instructor's own
    /// tickets from the user database.
    /// </summary>
    public class TicketFacade: ITicketFacade
    {
        private readonly ICatalogizer m_catalogizer;
        private readonly ITicketService m_ticketService;
        private readonly IMapper m_mapper;

        public TicketFacade(ICatalogizer catalogizer, ITicketService ticketService, IMapper mapper)
        {
            m_catalogizer = catalogizer;
            m_ticketService = ticketService;
            m_mapper = mapper;
        }

        public async Task<IEnumerable<Common.Data.Ticket>> GetTicketListAsync(Guid transportCategoryPackId)
        {
            var themeIdList = await m_catalogizer.GetTicketListAsync(transportCategoryPackId);
            // Each ticket gets its zero-based position in the catalogue list as OriginalNum, so
            // three tickets become tickets 0, 1 and 2.
            return themeIdList.Select((leafGroup, i) => m_mapper.Map<Common.Data.Ticket>(leafGroup) with {OriginalNum = i}).ToList();
        }

        /// <summary>
        /// The instructor's own tickets that are neither archived nor read-only, marked custom.
        /// </summary>
        public Task<IEnumerable<Common.Data.Ticket>> GetUserTicketListAsync(Guid instructorId)
        {
            return Task.FromResult(MapUserTickets(m_ticketService.SelectByInstructorId(instructorId)
                .Where(ticket => !ticket.IsArchive && !ticket.IsReadOnly)));
        }

        /// <summary>
        /// As above, of one category pack; an empty name, passed where only one pack exists, takes
        /// them all.
        /// </summary>
        public Task<IEnumerable<Common.Data.Ticket>> GetUserTicketListAsync(string categoryName, Guid instructorId)
        {
            return string.IsNullOrEmpty(categoryName)
                ? GetUserTicketListAsync(instructorId)
                : Task.FromResult(MapUserTickets(m_ticketService.SelectByInstructorIdAndCategoryName(instructorId, categoryName)));
        }

        private IEnumerable<Common.Data.Ticket> MapUserTickets(IEnumerable<EF.Shared.Entities.Ticket> tickets)
        {
            return tickets.Select(ticket => m_mapper.Map<Common.Data.Ticket>(ticket)).ToList();
        }

    }
}
