// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): notifications for the user.
using Dorleria.Toolkit.Localization;

namespace Dorleria.Toolkit.Notifications
{
    /// <summary>
    /// Keeps messages for the user until the host can show them, such as those raised while the
    /// database is updated before the main window opens.
    /// </summary>
    public interface IDelayedNotificationService
    {
        void Push(LocalizableString title, LocalizableString text);
    }
}
