/*
 * Pairs a SourceFileName with a TargetFileName under a Guid key.
 */
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

public class ImageMapping : IEntity, IEntity<Guid>
{
    #region Fields

    private Guid m_id;

    #endregion

    #region Ctor

    /// <summary>
    /// A new instance gets a fresh Guid at once, so it has a key before saving; the other
    /// constructor and the Id setter replace that value.
    /// </summary>
    public ImageMapping() { m_id = Guid.NewGuid(); }

    public ImageMapping(Guid id) { m_id = id; }

    #endregion

    #region Public

    public Guid Id
    {
        get => m_id;
        set => m_id = value;
    }

    public string SourceFileName { get; set; }

    public string TargetFileName { get; set; }

    #endregion
}
