/*
 * Question service contract that adds integer ordinals per ticket id, archiving of a question, and
 * a bool check on whether a question must be archived.
 */
using System;
using System.Collections.Generic;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IQuestionService : IService<Question>
    {
        List<int> GetOrdinalsByTicketId(Guid ticketId);
        void ArchiveQuestion(Question curQuestion);
        bool MustBeArchived(Guid questionId);
    }
}
