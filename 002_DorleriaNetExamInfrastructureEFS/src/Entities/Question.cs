/*
 * A test question with optional links to a category, an image and a ticket. It also holds its
 * answers and the exam and test-result rows that cite it. IsArchive hides a question without
 * deleting it: TicketExtensions filters on it, and TicketService sets it when the ticket still has
 * test results.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.Toolkit;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class Question : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// The collections start empty so answers and result rows can be added to a new question.
    /// </summary>
    public Question()
    {
        Answers = new List<Answer>();
        ExamStudents = new List<ExamStudent>();
        TestResults = new List<TestResult>();
    }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public string Text { get; set; }

    public bool IsReadOnly { get; set; }

    public Guid? CategoryId { get; set; }

    public Guid? ImageId { get; set; }

    public string Comments { get; set; }

    public Guid? TicketId { get; set; }

    /// <summary>
    /// OriginalNum sets the order of a ticket's questions in GetQuestionsWithoutArchived.
    /// </summary>
    public int? OriginalNum { get; set; }

    public DateTime? CreateTime { get; set; }

    public DateTime? LastEdited { get; set; }

    public bool IsArchive { get; set; }

    public virtual ICollection<Answer> Answers { get; set; }

    public virtual ICollection<ExamStudent> ExamStudents { get; set; }

    public virtual ICollection<TestResult> TestResults { get; set; }

    public virtual Image Image { get; set; }

    public virtual QuestionCategory QuestionCategory { get; set; }

    public virtual Ticket Ticket { get; set; }

    #endregion
}
