/*
 * Returns the questions of a ticket, mapped to the common Question type. They come from the LiteDB
 * catalogue, or from the EF user database when the ticket is a user ticket. The catalogue path
 * numbers questions by their position in the list. The user path keeps only non-archived questions
 * and orders both questions and answers by their stored numbers. The async and blocking entry
 * points differ only in how they call the catalogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using NetExamCDB.SharedDTO.Transfer;

namespace Dorleria.NetExam.Infrastructure.Facades.Question
{
    public class QuestionFacade: IQuestionFacade
    {
        private readonly ICatalogizer m_catalogizer;
        private readonly IQuestionService m_questionService;
        private readonly IMapper m_mapper;

        public QuestionFacade(ICatalogizer catalogizer, IMapper mapper, IQuestionService questionService)
        {
            m_catalogizer = catalogizer;
            m_mapper = mapper;
            m_questionService = questionService;
        }

        public async Task<IEnumerable<Common.Data.Question>> GetQuestionListByTicketIdAsync(Guid ticketId, bool isUserTicket = false)
        {
            // For user tickets the catalogue is never consulted, and even the async method returns
            // an already finished result.
            if (isUserTicket)
            {
                return GetQuestionsByInstructor(ticketId);
            }

            var questionList = await m_catalogizer.GetQuestionListByTicketIdAsync(ticketId);
            return questionList.Select((catalogQuestion, index) =>
            {
                var question = m_mapper.Map<Common.Data.Question>(catalogQuestion);
                // OriginalNum becomes the zero-based catalogue position, so questions A, B and C
                // get 0, 1 and 2. Sorting by that number afterwards therefore keeps catalogue
                // order. The with expression copies the mapped record instead of changing it.
                return question with {OriginalNum = index};
            })
                .OrderBy(question => question.OriginalNum).ToList();
        }

        public IEnumerable<Common.Data.Question> GetQuestionListByTicketId(Guid ticketId, bool isUserTicket = false)
        {
            if (isUserTicket)
            {
                return GetQuestionsByInstructor(ticketId);
            }

            var questionList = m_catalogizer.GetQuestionListByTicketId(ticketId);
            return questionList.Select((catalogQuestion, index) =>
                {
                    var question = m_mapper.Map<Common.Data.Question>(catalogQuestion);
                    // Same numbering as the async path: the position in the catalogue list,
                    // starting at zero.
                    return question with {OriginalNum = index};
                })
                .OrderBy(question => question.OriginalNum).ToList();
        }

        private IReadOnlyList<Common.Data.Question> GetQuestionsByInstructor(Guid ticketId)
        {
            // Filtering and ordering by OriginalNum run in the query. ToList then materialises the
            // rows with their answers, so mapping runs in memory.
            return m_questionService.SelectAll().Include(question => question.Answers)
                .Where(question => question.TicketId == ticketId && question.IsArchive == false)
                .OrderBy(question => question.OriginalNum).ToList().Select(question =>
                {
                    var q = m_mapper.Map<Common.Data.Question>(question);
                    // Answers are sorted by OrdinalNumber after mapping, because the query orders
                    // only the questions.
                    q.Answers = q.Answers.OrderBy(a => a.OrdinalNumber).ToList();
                    return q;
                })
                .ToList();
        }
    }
}
