/*
 * A named group of students with an optional FromDate to ToDate span and an optional ticket
 * category set through TicketCategoriesId. Instructors attach through InstructorsToGroupsLink rows
 * rather than a direct collection.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class Group : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// Both collections start empty so students and links can be added to a new group before it is
    /// saved.
    /// </summary>
    public Group()
    {
        InstructorsToGroupsLinks = new List<InstructorsToGroupsLink>();
        Students = new List<Student>();
    }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public string Name { get; set; }

    public DateTime Created { get; set; }

    public DateTime? FromDate { get; set; }

    public DateTime? ToDate { get; set; }

    public Guid? TicketCategoriesId { get; set; }

    public bool IsArchive { get; set; }

    public virtual ICollection<InstructorsToGroupsLink> InstructorsToGroupsLinks { get; set; }

    public virtual ICollection<Student> Students { get; set; }

    public virtual TicketCategory TicketCategory { get; set; }

    #endregion
}
