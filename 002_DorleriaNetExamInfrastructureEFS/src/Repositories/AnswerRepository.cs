/*
 * Repository for Guid-keyed Answer entities; all querying and saving comes from RepositoryBase
 * over the given unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class AnswerRepository : RepositoryBase<Answer>
{
    #region Ctor

    public AnswerRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
