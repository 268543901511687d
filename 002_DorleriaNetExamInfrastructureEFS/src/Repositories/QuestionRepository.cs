/*
 * Repository for Question entities; it only forwards the unit of work, and RepositoryBase provides
 * all querying and saving.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class QuestionRepository : RepositoryBase<Question>
{
    #region Ctor

    public QuestionRepository(IUnitOfWork context):base(context) { }

    #endregion
}
