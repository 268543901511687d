/*
 * A version record keyed by int. It implements only IEntity<int>, not the plain IEntity, and
 * UpdateTime stays null until set.
 */
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class DbVersion : IEntity<int>
{
    #region Ctor

    public DbVersion() {  }

    #endregion

    #region Public

    public int Id { get; set; }

    public int Version { get; set; }

    public string ContentVersion { get; set; }

    public DateTime? UpdateTime { get; set; }

    #endregion
}
