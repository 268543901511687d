using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.Facades.Question
{
    /// <summary>
    /// The questions of a ticket, from the catalog or, for an instructor's own ticket, from the user
    /// database.
    /// </summary>
    public interface IQuestionFacade
    {
        Task<IEnumerable<Common.Data.Question>> GetQuestionListByTicketIdAsync(Guid ticketId, bool isUserTicket = false);

        IEnumerable<Common.Data.Question> GetQuestionListByTicketId(Guid ticketId, bool isUserTicket = false);
    }
}
