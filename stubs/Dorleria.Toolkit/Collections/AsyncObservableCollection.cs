// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): an observable
// collection that may be changed from any thread.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace Dorleria.Toolkit.Collections
{
    /// <summary>
    /// Raises its change events on the thread that created it, where its bindings live.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext m_context = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            RaiseOnCreatingThread(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            RaiseOnCreatingThread(() => base.OnPropertyChanged(e));
        }

        private void RaiseOnCreatingThread(System.Action raise)
        {
            if (m_context == null || SynchronizationContext.Current == m_context)
            {
                raise();
            }
            else
            {
                m_context.Send(_ => raise(), null);
            }
        }
    }
}
