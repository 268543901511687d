// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): a typed weak reference.
using System;

namespace Dorleria.Toolkit
{
    /// <summary>
    /// Weak reference to a target of type T; a target converts to it implicitly.
    /// </summary>
    public sealed class WeakReference<T> where T : class
    {
        private readonly WeakReference m_reference;

        public WeakReference(T target)
        {
            m_reference = new WeakReference(target);
        }

        public bool IsAlive => m_reference.IsAlive;

        public T Target => (T)m_reference.Target;

        public static implicit operator WeakReference<T>(T target) => new WeakReference<T>(target);
    }
}
