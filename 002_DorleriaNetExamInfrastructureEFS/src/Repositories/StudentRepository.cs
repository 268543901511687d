/*
 * Repository for Student entities; querying and persistence are inherited from RepositoryBase
 * through the unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class StudentRepository : RepositoryBase<Student>
{
    #region Ctor

    public StudentRepository(IUnitOfWork context):base(context) {  }

    #endregion
}
