/*
 * An answer option for a question, keyed by Guid. QuestionId holds the owning question's key, and
 * Question is the matching navigation.
 */
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class Answer : IEntity, IEntity<Guid>
{
    #region Ctor

    public Answer() {  }

    #endregion

    #region Public

    public Guid QuestionId { get; set; }

    public int OrdinalNumber { get; set; }

    public string Text { get; set; }

    public bool IsCorrect { get; set; }

    public Guid Id { get; set; }

    public virtual Question Question { get; set; }

    #endregion
}
