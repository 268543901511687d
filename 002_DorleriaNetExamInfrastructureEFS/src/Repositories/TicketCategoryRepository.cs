/*
 * Repository for ticket categories that leaves out any category named "DOPOG" when listing through
 * SelectAll.
 */
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Annotations;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

[UsedImplicitly]
public class TicketCategoryRepository : RepositoryBase<TicketCategory>
{
    #region Ctor

    public TicketCategoryRepository(IUnitOfWork context) : base(context) { }

    #endregion

    /// <summary>
    /// The filter is added on top of the base query, so queries composed on this SelectAll never
    /// return a category with exactly that name.
    /// </summary>
    public override IQueryable<TicketCategory> SelectAll()
    {
        return base.SelectAll().Where(x => x.Name != "DOPOG");
    }
}
