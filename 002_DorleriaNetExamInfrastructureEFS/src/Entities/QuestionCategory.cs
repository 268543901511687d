/*
 * A named question category with an Ordinal. It owns images through Image.CategoryId and questions
 * through Question.CategoryId.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class QuestionCategory : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// Both collections start empty for a new category.
    /// </summary>
    public QuestionCategory()
    {
        Images = new List<Image>();
        Questions = new List<Question>();
    }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public string Name { get; set; }

    public int Ordinal { get; set; }

    public virtual ICollection<Image> Images { get; set; }

    public virtual ICollection<Question> Questions { get; set; }

    #endregion
}
