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
    /// Lists tickets of a category pack and their questions; reads only from the catalogue, the
    /// ticket service is held but not called here.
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
            var themeIdList = await m_catalogizer.GetThemeIdListByPackIdAsync(transportCategoryPackId);
            // Each ticket gets its zero-based position in the catalogue list as OriginalNum, so
            // three themes become tickets 0, 1 and 2.
            return themeIdList.Select((leafGroup, i) => m_mapper.Map<Common.Data.Ticket>(leafGroup) with {OriginalNum = i}).ToList();
        }

    }
}
