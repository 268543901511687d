/*
 * Links an exam, a student and a question. ExamId, StudentId and QuestionId are required Guids,
 * while ExamQuestionId is optional. IsCorrect, IsBonus and the string AnswerNumber hold the
 * outcome for that question, and each key has a matching virtual navigation.
 */
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class ExamStudent  : IEntity, IEntity<Guid>
{
    #region Ctor

    public ExamStudent() {  }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public Guid ExamId { get; set; }

    public int TestingNum { get; set; }

    public Guid StudentId { get; set; }

    public Guid QuestionId { get; set; }

    public bool IsBonus { get; set; }

    public bool IsCorrect { get; set; }

    public string AnswerNumber { get; set; }

    public Guid? ExamQuestionId { get; set; }

    public virtual Exam Exam { get; set; }

    public virtual ExamQuestion ExamQuestion { get; set; }

    public virtual Question Question { get; set; }

    public virtual Student Student { get; set; }

    #endregion
}
