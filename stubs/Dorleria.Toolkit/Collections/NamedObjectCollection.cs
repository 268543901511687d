// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): a collection of named values.
using System.Collections.Specialized;

namespace Dorleria.Toolkit.Collections
{
    /// <summary>
    /// Values by name; Keys lists the names in the order they were added.
    /// </summary>
    public class NamedObjectCollection : NameObjectCollectionBase
    {
        public object this[string name]
        {
            get => BaseGet(name);
            set => BaseSet(name, value);
        }
    }
}
