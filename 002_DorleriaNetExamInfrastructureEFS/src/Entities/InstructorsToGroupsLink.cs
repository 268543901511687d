/*
 * A join row with its own Guid Id that links one group and one instructor through GroupsId and
 * InstructorsId, with navigations to both.
 */
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class InstructorsToGroupsLink: IEntity, IEntity<Guid>
{
    #region Ctor

    public InstructorsToGroupsLink() {  }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public Guid GroupsId { get; set; }

    public Guid InstructorsId { get; set; }

    public virtual Group Group { get; set; }

    public virtual Instructor Instructor { get; set; }

    #endregion
}
