/*
 * Repository for Group entities; it only passes the unit of work to RepositoryBase, which supplies
 * every operation.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class GroupRepository : RepositoryBase<Group>
{
    #region Ctor

    public GroupRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
