/*
 * A data service for answers built on ServiceBase, adding a lookup of the answers that belong to
 * one question by matching QuestionId against the question's Id.
 */
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    public class AnswerService : ServiceBase<IRepository<Answer>, Answer>, IAnswerService
    {
        public AnswerService(IRepository<Answer> repository, IUnitOfWork unitOfWork)
            : base(repository, unitOfWork)
        {
        }

        /// <summary>
        /// question must not be null because its Id is read inside the filter; the matches are
        /// copied into a new list.
        /// </summary>
        public List<Answer> GetAnswersOfQuestion(Question question)
        {
            return
                SelectAll().Where(x => x.QuestionId == question.Id).ToList();
        }
    }
}
