// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): notification helpers.
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.Notifications;

namespace Dorleria.Toolkit.Extensions
{
    public static class NotificationServiceExtensions
    {
        /// <summary>
        /// Queues a message with its title for the user.
        /// </summary>
        public static void PushMessage(this IDelayedNotificationService service, LocalizableString title, LocalizableString text)
        {
            service.Push(title, text);
        }
    }
}
