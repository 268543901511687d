// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): delayed messages for
// the user, shown by a provider of the host's choice.
using Dorleria.Toolkit.Localization;

namespace Dorleria.Toolkit.Notifications
{
    /// <summary>
    /// Shows messages to the user when the host is ready to.
    /// </summary>
    public interface INotificationProvider
    {
        void Notify(LocalizableString title, LocalizableString text);
    }

    public sealed class NotificationService<TProvider> : IDelayedNotificationService
        where TProvider : INotificationProvider, new()
    {
        private readonly TProvider m_provider = new TProvider();

        public static NotificationService<TProvider> Default { get; } = new NotificationService<TProvider>();

        public void Push(LocalizableString title, LocalizableString text)
        {
            m_provider.Notify(title, text);
        }
    }
}
