using System;
using System.Windows;
using System.Windows.Threading;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.Notifications;

namespace Dorleria.IA_Testing.Notifications.Delayed
{
    /// <summary>
    /// Shows each message in a message window once the program is idle, so that messages pushed
    /// while the database is updated at start wait until the first window is up.
    /// </summary>
    public class MessageBoxDelayedProvider : INotificationProvider
    {
        public void Notify(LocalizableString title, LocalizableString text)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                new Action(() => MsgWindow.Show(text, title)));
        }
    }
}
