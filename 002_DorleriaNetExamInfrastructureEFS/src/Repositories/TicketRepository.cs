/*
 * Repository for Ticket entities; everything apart from the constructor is inherited from
 * RepositoryBase over the unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class TicketRepository : RepositoryBase<Ticket>
{
    #region Ctor

    public TicketRepository(IUnitOfWork context):base(context) { }

    #endregion
}
