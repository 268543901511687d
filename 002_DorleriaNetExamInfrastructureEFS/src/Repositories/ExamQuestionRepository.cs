/*
 * Repository for ExamQuestion entities; it adds nothing to RepositoryBase beyond binding it to the
 * unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class ExamQuestionRepository : RepositoryBase<ExamQuestion>
{
    #region Ctor

    public ExamQuestionRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
