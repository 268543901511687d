/*
 * Question category service contract that adds GetSubjectList, which returns categories as a list.
 */
using System.Collections.Generic;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IQuestionCategoryService : IService<QuestionCategory>
    {
        List<QuestionCategory> GetSubjectList();
    }
}
