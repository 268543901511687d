// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): the factory pattern.
namespace Dorleria.Toolkit.Patterns
{
    public interface IFactory<out T>
    {
        T Create();
    }
}
