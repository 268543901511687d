// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): the disposable pattern.
using System;

namespace Dorleria.Toolkit.Patterns
{
    /// <summary>
    /// Base of a class that releases resources: Dispose calls Dispose(true), which derived classes
    /// override.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }
}
