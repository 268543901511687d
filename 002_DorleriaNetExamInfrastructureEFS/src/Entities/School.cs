/*
 * A school record keyed by Guid, with Name, Inn, Lic and an optional LicDtBegin to LicDtEnd span.
 */
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class School : IEntity, IEntity<Guid>
{
    #region Ctor

    public School() {  }

    #endregion

    #region Public

    public Guid Id { get; set; }

    public string Name { get; set; }

    public string Inn { get; set; }

    public string Lic { get; set; }

    public DateTime? LicDtBegin { get; set; }

    public DateTime? LicDtEnd { get; set; }

    #endregion
}
