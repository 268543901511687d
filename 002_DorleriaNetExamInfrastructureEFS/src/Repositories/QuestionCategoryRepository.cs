/*
 * Repository for QuestionCategory entities; all operations come from RepositoryBase, bound to the
 * supplied unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class QuestionCategoryRepository : RepositoryBase<QuestionCategory>
{
    #region Ctor

    public QuestionCategoryRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
