/*
 * Local notifications on Android: a notification is scheduled as an alarm whose broadcast reaches
 * NotificationAlarmReceiver, which posts it; tapping it opens the app. Cancelling removes the
 * alarm and the posted notification.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using FMHelpDesk.DependencyServices;
using HelpDesk.Droid;
using Notification = HelpDesk.Models.Notification;

[assembly: Xamarin.Forms.Dependency(typeof(LocalNotificationService_Android))]
namespace HelpDesk.Droid
{
	/// <summary>
	/// Found by Xamarin.Forms DependencyService through the assembly attribute above; both methods
	/// use the application context, so they work without a live activity.
	/// </summary>
	public class LocalNotificationService_Android : ILocalNotificationService
	{
		/// <summary>
		/// The PendingIntent request code for the alarm and the id of the posted notification.
		/// Because it is one fixed value, a new SetNotification replaces the alarm set before it
		/// instead of adding a second one, and each posted reminder replaces the last.
		/// </summary>
		internal const int NotificationId = 1;

		public void SetNotification(Notification notification)
		{
			var context = Application.Context;
			var intent = new Intent(context, typeof(NotificationAlarmReceiver));
			intent.PutExtra(NotificationAlarmReceiver.TitleExtra, notification.Title);
			intent.PutExtra(NotificationAlarmReceiver.MessageExtra, notification.Message);
			// Trigger time in Unix epoch milliseconds: for example, SecondsAfterNow 7200 adds
			// 7,200,000 ms to the current UTC time.
			var triggerAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + notification.SecondsAfterNow * 1000;
			var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
			// Rtc counts wall-clock time and does not wake the device, so the alarm is delivered
			// once the device is next awake; UpdateCurrent writes the new title and message extras
			// into the matching PendingIntent.
			alarmManager.Set(AlarmType.Rtc, triggerAt, PendingIntent.GetBroadcast(context, NotificationId, intent, PendingIntentFlags.UpdateCurrent));
		}

		/// <summary>
		/// App calls this on resume and before scheduling a reminder; it removes the pending alarm,
		/// and CancelAll then removes every notification this app shows, not only the reminder.
		/// </summary>
		public void CancelPendingNotifications()
		{
			var context = Application.Context;
			// No extras are needed here: PendingIntent matching ignores extras, so the same
			// receiver class with the same request code finds the alarm that SetNotification set.
			var intent = new Intent(context, typeof(NotificationAlarmReceiver));
			var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
			alarmManager.Cancel(PendingIntent.GetBroadcast(context, NotificationId, intent, PendingIntentFlags.UpdateCurrent));
			((NotificationManager)context.GetSystemService(Context.NotificationService)).CancelAll();
		}
	}

	/// <summary>
	/// Not exported, so intents from other apps do not reach it; the alarm reaches it through the
	/// app's own PendingIntent.
	/// </summary>
	[BroadcastReceiver(Enabled = true, Exported = false)]
	public class NotificationAlarmReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Extra keys shared by SetNotification, which writes them, and OnReceive, which reads them
		/// back.
		/// </summary>
		internal const string TitleExtra = "title";
		internal const string MessageExtra = "message";
		/// <summary>
		/// From Android 8 on, a notification that names no existing channel is not shown, so
		/// OnReceive creates this channel first.
		/// </summary>
		const string ChannelId = "reminders";

		public override void OnReceive(Context context, Intent intent)
		{
			var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
			// Creating a channel that already exists does nothing, so doing it on every broadcast
			// is harmless; before Android 8 there are no channels and NotificationCompat ignores
			// the id.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
				manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Reminders", NotificationImportance.Default));

			// Tapping the notification opens MainActivity, and SetAutoCancel removes the
			// notification on that tap.
			var open = PendingIntent.GetActivity(context, 0, new Intent(context, typeof(MainActivity)), PendingIntentFlags.UpdateCurrent);
			var notification = new NotificationCompat.Builder(context, ChannelId)
				.SetContentTitle(intent.GetStringExtra(TitleExtra))
				.SetContentText(intent.GetStringExtra(MessageExtra))
				.SetSmallIcon(Resource.Drawable.icon)
				.SetAutoCancel(true)
				.SetContentIntent(open)
				.Build();
			// Uses the service's constant id, so a later reminder replaces this one in place.
			manager.Notify(LocalNotificationService_Android.NotificationId, notification);
		}
	}
}
