using System;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    /// <summary>
    /// Covariant in TKey so an entity can be seen through a wider key type.
    /// </summary>
    public interface IEntity<out TKey>
    {
        TKey Id { get; }
    }

    /// <summary>
    /// An entity keyed by a Guid, as all but the version and student category tables are.
    /// </summary>
    public interface IEntity : IEntity<Guid>
    {
    }
}
