/*
 * Entity for a ticket category that groups, tickets and student categories refer to;
 * GroupConfiguration links groups to it through Groups.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

using System;
using System.Collections.Generic;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

public class TicketCategory : IEntity, IEntity<Guid>
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int? OrdinalNum { get; set; }
    public virtual ICollection<Group> Groups { get; set; }
    public virtual ICollection<Ticket> Tickets { get; set; }
    public virtual ICollection<StudentCategory> StudentCategories { get; set; }

    /// <summary>
    /// Only Groups and Tickets are created empty here, so StudentCategories stays null on a new
    /// instance until it is assigned or loaded.
    /// </summary>
    public TicketCategory()
    {
        Groups = new List<Group>();
        Tickets = new List<Ticket>();
    }
}
