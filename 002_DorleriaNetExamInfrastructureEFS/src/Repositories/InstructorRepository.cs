/*
 * Repository for Instructor entities; it supplies only a constructor and inherits all behaviour
 * from RepositoryBase.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class InstructorRepository : RepositoryBase<Instructor>
{
    #region Ctor

    public InstructorRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
