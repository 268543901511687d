/*
 * An image stored as two byte arrays under a required QuestionCategory key. Questions lists the
 * questions whose ImageId points at it.
 */
using System;
using System.Collections.Generic;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class Image : IEntity, IEntity<Guid>
{
    #region Ctor

    /// <summary>
    /// Questions starts empty, and IsUserOwner is set to false explicitly, for a new image.
    /// </summary>
    public Image()
    {
        IsUserOwner = false;
        Questions = new List<Question>();
    }

    #endregion

    public Guid Id { get; set; }

    public byte[] BigImage { get; set; }

    public byte[] SmallImage { get; set; }

    public string Name { get; set; }

    public Guid CategoryId { get; set; }

    public bool IsUserOwner { get; set; }

    public bool IsArchive { get; set; }

    public virtual ICollection<Question> Questions { get; set; }

    public virtual QuestionCategory QuestionCategory { get; set; }
}
