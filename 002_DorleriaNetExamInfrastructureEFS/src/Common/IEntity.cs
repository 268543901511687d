namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    /// <summary>
    /// Covariant in TKey so an entity can be seen through a wider key type.
    /// </summary>
    public interface IEntity<out TKey>
    {
        TKey Id { get; }
    }
}
