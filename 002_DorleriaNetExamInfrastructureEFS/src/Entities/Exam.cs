/*
 * An exam run by an instructor, keyed by Guid, with its per-student rows in ExamStudents.
 * ErrorCount is nullable, so an exam may carry no value there.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class Exam : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// ExamStudents starts empty so rows can be added to a new exam without a null check.
    /// </summary>
    public Exam()
    {
        IsRandomAnswersTicket = false;
        ExamStudents = new List<ExamStudent>();
    }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public Guid InstructorId { get; set; }

    public DateTime Dt { get; set; }

    public int Metodik { get; set; }

    public int? ErrorCount { get; set; }

    public int TimeLimit { get; set; }

    public bool IsRandomAnswersTicket { get; set; }

    public virtual ICollection<ExamStudent> ExamStudents { get; set; }

    public virtual Instructor Instructor { get; set; }

    #endregion
}
