/*
 * Answer service contract that adds a lookup returning a question's answers as a list.
 */
using System.Collections.Generic;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IAnswerService : IService<Answer>
    {
        List<Answer> GetAnswersOfQuestion(Question question);
    }
}
