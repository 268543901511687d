/*
 * Repository for School entities; all behaviour is inherited from RepositoryBase over the given
 * unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class SchoolRepository : RepositoryBase<School>
{
    #region Ctor

    public SchoolRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
