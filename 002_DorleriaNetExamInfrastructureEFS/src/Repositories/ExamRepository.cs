/*
 * Repository for Exam entities; all behaviour is inherited from RepositoryBase over the supplied
 * unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class ExamRepository : RepositoryBase<Exam>
{
    #region Ctor

    public ExamRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
