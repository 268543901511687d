/*
 * A student who belongs to exactly one group, since GroupId is a required Guid. The record holds
 * document fields, an int Code and CategoryType, and an IsArchive flag, and its exam rows and test
 * results hang off it.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class Student : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// Both collections start empty so rows can be added to a new student.
    /// </summary>
    public Student()
    {
        ExamStudents = new List<ExamStudent>();
        TestResults = new List<TestResult>();
    }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public string Name { get; set; }

    public Guid GroupId { get; set; }

    public int Code { get; set; }

    public DateTime? Birthday { get; set; }

    public string DocSerial { get; set; }

    public string DocNumber { get; set; }

    public DateTime? DocDt { get; set; }

    public string DocOrg { get; set; }

    public int CategoryType { get; set; }

    public string CardNumber { get; set; }

    public bool IsArchive { get; set; }

    public string JobPlace { get; set; }

    public virtual ICollection<ExamStudent> ExamStudents { get; set; }

    public virtual ICollection<TestResult> TestResults { get; set; }

    public virtual Group Group { get; set; }

    #endregion
}
