// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): an object that
// others lock on.
namespace Dorleria.Toolkit
{
    public interface ISyncronizable
    {
        object SyncRoot { get; }
    }
}
