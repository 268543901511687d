/*
 * An instructor account with name parts, a Nick, a Password string and job details; SavePassword
 * and UserType are plain ints. Exams, Tickets and group links belong to it, and groups are reached
 * only through InstructorsToGroupsLink rows.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class Instructor : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// All three collections start empty so a new instructor can gain exams, tickets and links
    /// before it is saved.
    /// </summary>
    public Instructor()
    {
        Exams = new List<Exam>();
        InstructorsToGroupsLinks = new List<InstructorsToGroupsLink>();
        Tickets = new List<Ticket>();
    }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public string Nick { get; set; }

    public string LastName { get; set; }

    public string FirstName { get; set; }

    public string MidName { get; set; }

    public string Password { get; set; }

    public int SavePassword { get; set; }

    public int UserType { get; set; }

    public string JobTitle { get; set; }

    public string JobStatus { get; set; }

    public string WorkPlace { get; set; }

    public virtual ICollection<Exam> Exams { get; set; }

    public virtual ICollection<InstructorsToGroupsLink> InstructorsToGroupsLinks { get; set; }

    public virtual ICollection<Ticket> Tickets { get; set; }

    #endregion
}
