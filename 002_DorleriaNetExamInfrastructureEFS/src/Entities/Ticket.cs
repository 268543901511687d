/*
 * Entity for an exam ticket. It carries scalar keys for its category and an optional instructor,
 * plus collections of questions and test results that the constructor creates empty.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

using System;
using System.Collections.Generic;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

/// <summary>
/// Экзаменационный билет
/// </summary>
public class Ticket : IEntity, IEntity<Guid>
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public Guid CategoryId { get; set; }
    public bool IsReadOnly { get; set; }
    /// <summary>
    /// InstructorsId is nullable, so a ticket may have no instructor.
    /// </summary>
    public Guid? InstructorsId { get; set; }
    public int? TestKind { get; set; }
    public bool IsArchive { get; set; }
    public virtual ICollection<Question> Questions { get; set; }
    public virtual ICollection<TestResult> TestResults { get; set; }
    public virtual Instructor Instructor { get; set; }
    public virtual TicketCategory TicketCategory { get; set; }

    /// <summary>
    /// Starting both collections as empty lists lets code add questions or results to a new ticket
    /// without a null check.
    /// </summary>
    public Ticket()
    {
        Questions = new List<Question>();
        TestResults = new List<TestResult>();
    }
}
