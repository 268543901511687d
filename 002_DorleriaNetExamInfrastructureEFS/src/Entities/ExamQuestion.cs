/*
 * A Guid-keyed question record that ExamStudent rows reach through their nullable ExamQuestionId.
 * It has the same text, category, image, ticket and numbering fields as Question, plus a required
 * OriginalQuestionId and a non-nullable CreationTime.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class ExamQuestion : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// ExamStudents starts empty so rows can be attached before saving.
    /// </summary>
    public ExamQuestion()
    {
        ExamStudents = new List<ExamStudent>();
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

    public int? OriginalNum { get; set; }

    public DateTime CreationTime { get; set; }

    public Guid OriginalQuestionId { get; set; }

    public virtual ICollection<ExamStudent> ExamStudents { get; set; }

    #endregion
}
