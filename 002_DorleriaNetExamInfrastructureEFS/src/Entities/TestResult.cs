/*
 * Plain entity for one test result. It holds the keys of the question, the student and an optional
 * ticket, alongside virtual navigation properties that Entity Framework can fill.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

using System;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

/// <summary>
/// Результат тестирования
/// </summary>
public class TestResult : IEntity, IEntity<Guid>
{
    public Guid Id { get; set; }
    /// <summary>
    /// Nullable, so a result may be recorded with no ticket, and Ticket is then null.
    /// </summary>
    public Guid? TicketId { get; set; }
    public Guid QuestionId { get; set; }
    public Guid StudentId { get; set; }
    public int AnwserNumber { get; set; }
    public int IsRightAnswer { get; set; }
    public System.DateTime TestDt { get; set; }
    public int? AnswerTime { get; set; }
    public int AttemptNumber { get; set; }
    /// <summary>
    /// Virtual navigations let Entity Framework proxies load the related rows lazily.
    /// </summary>
    public virtual Question Question { get; set; }
    public virtual Student Student { get; set; }
    public virtual Ticket Ticket { get; set; }
}
