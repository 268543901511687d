/*
 * Repository for ExamStudent rows; querying and persistence come from RepositoryBase through the
 * given unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class ExamStudentRepository : RepositoryBase<ExamStudent>
{
    #region Ctor

    public ExamStudentRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
