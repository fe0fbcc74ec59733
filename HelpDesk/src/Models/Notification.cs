/*
 * Describes a local notification due a number of seconds from now; Schedule passes it to the
 * platform's ILocalNotificationService, taken from DependencyService.
 */
using System;
using FMHelpDesk.DependencyServices;
using Xamarin.Forms;

namespace HelpDesk.Models
{
    public class Notification
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public long SecondsAfterNow { get; set; }

        public Type AlarmReceiver { get; set; }

        public Notification(string title, string message, long secondsAfterNow)
        {
            Title = title;
            Message = message;
            SecondsAfterNow = secondsAfterNow;
        }

        public void Schedule()
        {
            DependencyService.Get<ILocalNotificationService>().SetNotification(this);
        }

    }
}
