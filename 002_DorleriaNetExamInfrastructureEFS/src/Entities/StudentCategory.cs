/*
 * A student category keyed by int, so it implements only IEntity<int>. It refers to a ticket
 * category by TicketCategoryId and has a Category navigation of its own type.
 */
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class StudentCategory : IEntity<int>
{
    #region Ctor

    public StudentCategory() {  }

    #endregion

    #region Public

    public int Id { get; set; }

    public int Ordinal { get; set; }

    public string Name { get; set; }

    public Guid TicketCategoryId { get; set; }

    public virtual TicketCategory TicketCategory { get; set; }

    public virtual StudentCategory Category { get; set; }

    #endregion
}
