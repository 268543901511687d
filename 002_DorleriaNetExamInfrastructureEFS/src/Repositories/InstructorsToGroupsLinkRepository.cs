/*
 * Repository for InstructorsToGroupsLink join rows; it adds nothing beyond RepositoryBase and the
 * unit of work it is given.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class InstructorsToGroupsLinkRepository : RepositoryBase<InstructorsToGroupsLink>
{
    #region Ctor

    public InstructorsToGroupsLinkRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
