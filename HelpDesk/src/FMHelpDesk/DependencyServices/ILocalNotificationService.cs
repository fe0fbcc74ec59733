/*
 * Platform hook, resolved through DependencyService, that schedules or cancels local
 * notifications.
 */
using HelpDesk.Models;

namespace FMHelpDesk.DependencyServices
{
    public interface ILocalNotificationService
    {
        void SetNotification(Notification notification);
        void CancelPendingNotifications();
    }
}
