// Stand-in for the maker's Dorleria.Toolkit.WPF library (not served by any registry): helpers for WPF
// objects.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Dorleria.Toolkit.WPF.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// True while the object is shown in a designer rather than in the running program.
        /// </summary>
        public static bool IsInDesignMode(this DependencyObject obj)
        {
            return DesignerProperties.GetIsInDesignMode(obj);
        }

        /// <summary>
        /// Queues the action on the thread that owns the object.
        /// </summary>
        public static DispatcherOperation BeginInvokeInUIThread(this DispatcherObject obj, Action action)
        {
            return obj.Dispatcher.BeginInvoke(action);
        }
    }
}
