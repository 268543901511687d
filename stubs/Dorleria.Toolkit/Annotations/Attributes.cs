// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): code annotations for
// analysers; they carry no behaviour.
using System;

namespace Dorleria.Toolkit.Annotations
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
