// Stand-in for Android.App: activities with their lifecycle, the application context, dialogs that the device lists and answers, and the instrumentation through which the device drives an activity.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	public class Application : ContextWrapper
	{
		/// <summary>The app's context: the activity that the device launched.</summary>
		public static Context Context { get; internal set; }
	}

	public class Activity : ContextThemeWrapper
	{
		Window window;

		public Activity()
		{
			// The first activity constructed becomes Application.Context in this stub, while on
			// Android that property holds the application's own context and never an activity.
			if (Application.Context == null)
				Application.Context = this;
		}

		public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
		public Window Window => window ?? (window = new Window(this));
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public bool IsFinishing { get; private set; }

		public void SetContentView(View view) => Window.SetContentView(view);
		public View FindViewById(int id) => Window.DecorView.FindViewById(id);

		/// <summary>
		/// This only raises Instrumentation.ActivityStarting with the request code. Unlike Android,
		/// nothing is launched, and no result arrives until the device calls CallActivityOnResult.
		/// </summary>
		public void StartActivityForResult(Intent intent, int requestCode) => Instrumentation.Start(this, intent, requestCode);

		/// <summary>The device grants every permission; the answer comes on the main thread.</summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			var results = new Permission[permissions.Length];
			for (int i = 0; i < permissions.Length; i++)
				results[i] = CheckSelfPermission(permissions[i]);
			new Handler().Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
		}

		public void Finish()
		{
			// This sets the flag and raises ActivityFinished and nothing more. Android would go on
			// to OnPause, OnStop and OnDestroy, which here run only when the device calls them
			// through Instrumentation.
			IsFinishing = true;
			Instrumentation.Finished(this);
		}

		protected internal virtual void OnCreate(Bundle savedInstanceState) { }
		protected internal virtual void OnStart() { }
		protected internal virtual void OnRestart() { }
		protected internal virtual void OnResume() { }
		protected internal virtual void OnPause() { }
		protected internal virtual void OnStop() { }
		protected internal virtual void OnDestroy() { }
		protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
		public virtual void OnTrimMemory(TrimMemory level) { }
		public virtual void OnBackPressed() => Finish();
	}

	/// <summary>
	/// The device's side of the platform: it drives an activity through its lifecycle, hears
	/// of each intent that the app starts, and hands back activity results.
	/// </summary>
	public static class Instrumentation
	{
		/// <summary>Raised for each intent started, broadcast or started for a result (request code, else -1).</summary>
		public static event Action<Context, Intent, int> ActivityStarting;

		/// <summary>Raised when an activity finishes (the app leaves it).</summary>
		public static event Action<Activity> ActivityFinished;

		internal static void Start(Context context, Intent intent, int requestCode) => ActivityStarting?.Invoke(context, intent, requestCode);
		internal static void Finished(Activity activity) => ActivityFinished?.Invoke(activity);

		public static void CallActivityOnCreate(Activity activity, Bundle bundle) => activity.OnCreate(bundle);
		public static void CallActivityOnStart(Activity activity) => activity.OnStart();
		public static void CallActivityOnRestart(Activity activity) => activity.OnRestart();
		public static void CallActivityOnResume(Activity activity) => activity.OnResume();
		public static void CallActivityOnPause(Activity activity) => activity.OnPause();
		public static void CallActivityOnStop(Activity activity) => activity.OnStop();
		public static void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();
		public static void CallActivityOnResult(Activity activity, int requestCode, Result resultCode, Intent data) => activity.OnActivityResult(requestCode, resultCode, data);
	}

	public class ActivityManager : Java.Lang.Object
	{
		public void GetMemoryInfo(MemoryInfo outInfo)
		{
			// Unlike Android, total memory is fixed at 2 GiB and available memory is that minus
			// the managed heap. The threshold is therefore 2 GiB / 16 = 128 MiB, and LowMemory
			// turns true only once the heap passes 1.875 GiB.
			outInfo.TotalMem = 2L << 30;
			outInfo.AvailMem = outInfo.TotalMem - GC.GetTotalMemory(false);
			outInfo.Threshold = outInfo.TotalMem / 16;
			outInfo.LowMemory = outInfo.AvailMem < outInfo.Threshold;
		}

		public class MemoryInfo : Java.Lang.Object
		{
			public long AvailMem { get; set; }
			public long TotalMem { get; set; }
			public long Threshold { get; set; }
			public bool LowMemory { get; set; }
		}
	}

	/// <summary>A dialog; those showing are listed in Showing, oldest first, for the device.</summary>
	public class Dialog : Java.Lang.Object
	{
		static readonly List<Dialog> showing = new List<Dialog>();

		public Dialog(Context context) { Context = context; }

		public static IReadOnlyList<Dialog> Showing
		{
			get { lock (showing) return showing.ToArray(); }
		}

		public Context Context { get; }
		public bool IsShowing { get; private set; }
		public View ContentView { get; private set; }

		public void SetContentView(View view) => ContentView = view;
		public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

		public void Show()
		{
			lock (showing)
			{
				if (!IsShowing)
					showing.Add(this);
				IsShowing = true;
			}
		}

		public void Dismiss()
		{
			lock (showing)
			{
				showing.Remove(this);
				IsShowing = false;
			}
		}
	}

	/// <summary>
	/// An alert: title, message, an optional view or list, and up to three buttons whose
	/// PerformClick calls their handler with this dialog as sender and then dismisses it.
	/// </summary>
	public class AlertDialog : Dialog
	{
		readonly Dictionary<DialogButtonType, Button> buttons = new Dictionary<DialogButtonType, Button>();

		public AlertDialog(Context context) : base(context) { }

		public string Title { get; set; }
		public string Message { get; set; }
		public ListView ListView { get; internal set; }
		public bool Cancelable { get; set; } = true;

		public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Neutral, text, handler);

		public void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
		{
			var button = new Button(Context) { Text = text };
			button.Click += (s, e) =>
			{
				handler?.Invoke(this, new DialogClickEventArgs((int)which));
				Dismiss();
			};
			buttons[which] = button;
		}

		public Button GetButton(DialogButtonType which) => buttons.TryGetValue(which, out var b) ? b : null;

		internal void SetItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
		{
			ListView = new ListView(Context) { Adapter = new ArrayAdapter(items) };
			ListView.SetItemChecked(checkedItem, true);
			ListView.ItemClick += (s, e) =>
			{
				ListView.SetItemChecked(e.Position, true);
				handler?.Invoke(this, new DialogClickEventArgs(e.Position));
			};
		}
	}

	public class DatePickerDialog : AlertDialog
	{
		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			DatePicker = new DatePicker(context);
			UpdateDate(year, monthOfYear, dayOfMonth);
			SetButton(DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(DatePicker.DateTime)));
			SetButton(DialogButtonType.Negative, "Cancel", null);
		}

		public DatePicker DatePicker { get; }

		/// <summary>Month as Android counts it, from 0.</summary>
		public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(DateTime date) { Date = date; }
			public DateTime Date { get; }
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		int hourOfDay, minute;

		/// <summary>
		/// is24HourView is ignored and no TimePicker view is made, whereas Android uses the flag to
		/// choose the clock it shows.
		/// </summary>
		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			UpdateTime(hourOfDay, minute);
			SetButton(DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(this.hourOfDay, this.minute)));
			SetButton(DialogButtonType.Negative, "Cancel", null);
		}

		public void UpdateTime(int hourOfDay, int minuteOfHour)
		{
			this.hourOfDay = hourOfDay;
			minute = minuteOfHour;
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute)
			{
				HourOfDay = hourOfDay;
				Minute = minute;
			}

			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}
}

namespace Android.Content
{
	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3,
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400,
	}
}
