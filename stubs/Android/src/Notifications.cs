// Stand-in for Android's alarms and notifications (AlarmManager, PendingIntent, BroadcastReceiver, NotificationManager, the support NotificationCompat): alarms that the app sets are listed for the device and go off on time on the main thread; posted notifications are listed for the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 0x08000000,
	}

	public enum NotificationImportance
	{
		Default = 3,
	}

	/// <summary>An intent to start or broadcast later. Two are the same when they do the same thing for the same component and request code.</summary>
	public sealed class PendingIntent : Java.Lang.Object
	{
		readonly Context context;
		readonly int requestCode;
		readonly bool broadcast;

		PendingIntent(Context context, int requestCode, Intent intent, bool broadcast)
		{
			this.context = context;
			this.requestCode = requestCode;
			this.broadcast = broadcast;
			Intent = intent;
		}

		public Intent Intent { get; }

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, requestCode, intent, true);
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, requestCode, intent, false);

		/// <summary>A broadcast goes to a new instance of the intent's receiver; an activity is started.</summary>
		public void Send()
		{
			if (broadcast)
				((BroadcastReceiver)Activator.CreateInstance(Intent.Component)).OnReceive(context, Intent);
			else
				context.StartActivity(Intent);
		}

		public override bool Equals(object obj) => obj is PendingIntent other && other.broadcast == broadcast && other.requestCode == requestCode
			&& other.Intent.Component == Intent.Component && other.Intent.Action == Intent.Action;

		public override int GetHashCode() => requestCode ^ (Intent.Component?.GetHashCode() ?? 0);
	}

	/// <summary>Alarms: one per pending intent (a new one replaces it), listed in Scheduled for the device.</summary>
	public class AlarmManager : Java.Lang.Object
	{
		public sealed class Alarm
		{
			internal Timer Timer;
			public DateTime At { get; internal set; }
			public PendingIntent Operation { get; internal set; }
		}

		static readonly List<Alarm> alarms = new List<Alarm>();

		public static IReadOnlyList<Alarm> Scheduled
		{
			get { lock (alarms) return alarms.ToArray(); }
		}

		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Cancel(operation);
			var alarm = new Alarm { At = DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).LocalDateTime, Operation = operation };
			lock (alarms)
				alarms.Add(alarm);
			var due = TimeSpan.FromMilliseconds(Math.Max(0, Math.Min(triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), int.MaxValue)));
			alarm.Timer = new Timer(_ =>
			{
				lock (alarms)
				{
					if (!alarms.Remove(alarm))
						return;
				}
				alarm.Timer.Dispose();
				new Handler(Looper.MainLooper).Post(operation.Send);
			}, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
			alarm.Timer.Change(due, Timeout.InfiniteTimeSpan);
		}

		public void Cancel(PendingIntent operation)
		{
			lock (alarms)
			{
				foreach (var alarm in alarms.Where(a => a.Operation.Equals(operation)).ToList())
				{
					alarm.Timer?.Dispose();
					alarms.Remove(alarm);
				}
			}
		}
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
		}

		public string Id { get; }
		public string Name { get; }
	}

	/// <summary>Posted notifications, by id, listed in Posted for the device.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		static readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();

		public static IReadOnlyList<Notification> Posted
		{
			get { lock (posted) return posted.Values.ToArray(); }
		}

		public void CreateNotificationChannel(NotificationChannel channel) { }

		public void Notify(int id, Notification notification)
		{
			lock (posted)
				posted[id] = notification;
		}

		public void CancelAll()
		{
			lock (posted)
				posted.Clear();
		}
	}

	public class Notification : Java.Lang.Object
	{
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
	}
}

namespace Android.Support.V4.App
{
	public static class NotificationCompat
	{
		public class Builder : Java.Lang.Object
		{
			readonly Android.App.Notification notification = new Android.App.Notification();

			public Builder(Context context, string channelId) { }

			public Builder SetContentTitle(string title) { notification.Title = title; return this; }
			public Builder SetContentText(string text) { notification.Text = text; return this; }
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetAutoCancel(bool autoCancel) => this;
			public Builder SetContentIntent(Android.App.PendingIntent intent) { notification.ContentIntent = intent; return this; }
			public Android.App.Notification Build() => notification;
		}
	}
}

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
	}
}
