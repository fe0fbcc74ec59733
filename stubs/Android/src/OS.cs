// Stand-in for Android.OS (build facts, the main looper and handlers, the device's folders), Android.Net, Android.Provider, Android.Util and Android.Media.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Lollipop = 21,
		M = 23,
		N = 24,
		O = 26,
		P = 28,
	}

	public static class Build
	{
		public static string Model => "Device";
		public static string Manufacturer => "Device";

		public static class VERSION
		{
			/// <summary>
			/// Always Pie (API 28) and release "9" here, whatever the host, unlike Android, where
			/// these report the running system's version.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
			public static string Release => "9";
		}
	}

	public sealed class Bundle : Java.Lang.Object
	{
	}

	public interface IBinder : Android.Runtime.IJavaObject
	{
	}

	/// <summary>
	/// The main thread's message queue. Posted work runs on the thread that calls Loop until
	/// Quit; while nothing loops, posted work runs at once on the posting thread.
	/// </summary>
	public sealed class Looper : Java.Lang.Object
	{
		public static Looper MainLooper { get; } = new Looper();

		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		Thread thread;

		public Thread Thread => thread;
		public bool IsLooping => thread != null;
		public static Looper MyLooper() => Thread.CurrentThread == MainLooper.thread ? MainLooper : null;

		/// <summary>
		/// Always loops the main looper on the calling thread, unlike Android's Looper.loop, which
		/// runs the calling thread's own prepared looper.
		/// </summary>
		public static void Loop()
		{
			var looper = MainLooper;
			looper.thread = Thread.CurrentThread;
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(new LooperContext(looper));
			try
			{
				foreach (var action in looper.queue.GetConsumingEnumerable())
					action();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
				looper.thread = null;
			}
		}

		/// <summary>
		/// Queued work still runs before Loop returns, unlike Android's quit, which drops the
		/// pending messages.
		/// </summary>
		public void Quit() => queue.CompleteAdding();

		/// <summary>
		/// Before Loop starts or after Quit, the action runs at once on the caller, where Android
		/// would queue it or, once quitting, drop it and return false.
		/// </summary>
		internal void Post(Action action)
		{
			if (thread == null || queue.IsAddingCompleted)
				action();
			else
				queue.Add(action);
		}

		class LooperContext : SynchronizationContext
		{
			readonly Looper looper;
			public LooperContext(Looper looper) { this.looper = looper; }
			public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state)
			{
				if (Thread.CurrentThread == looper.thread)
					d(state);
				else
				{
					using (var done = new ManualResetEventSlim())
					{
						looper.Post(() => { try { d(state); } finally { done.Set(); } });
						done.Wait();
					}
				}
			}
			public override SynchronizationContext CreateCopy() => this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper looper;

		/// <summary>
		/// Always the main looper, unlike Android, where the parameterless Handler uses the calling
		/// thread's looper and throws on a thread without one.
		/// </summary>
		public Handler() : this(Looper.MainLooper) { }
		public Handler(Looper looper) { this.looper = looper; }

		public bool Post(Action action)
		{
			looper.Post(action);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			Timer timer = null;
			timer = new Timer(_ => { timer.Dispose(); looper.Post(action); }, null, Timeout.Infinite, Timeout.Infinite);
			timer.Change(Math.Max(0, delayMillis), Timeout.Infinite);
			return true;
		}
	}

	/// <summary>
	/// The device's folders. DataDirectory is set by the device (default: the folder "data" in
	/// the current directory); the app's cache, files, preferences and shared storage lie in it.
	/// </summary>
	public static class Environment
	{
		public const string DirectoryDownloads = "Download";
		public const string DirectoryPictures = "Pictures";

		public static Java.IO.File DataDirectory { get; set; } = new Java.IO.File(Path.Combine(Directory.GetCurrentDirectory(), "data"));

		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(DataDirectory.Path, "sdcard"));

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			var path = Path.Combine(ExternalStorageDirectory.Path, type);
			// Creates the folder, unlike Android, where the caller must create it if it is
			// missing.
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object
	{
		public static Uri Parse(string uriString) => new StringUri(uriString, null);

		public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri, file.AbsolutePath);

		internal static Uri ForFile(string uriString, string path) => new StringUri(uriString, path);

		public abstract string Scheme { get; }
		public abstract string Path { get; }

		/// <summary>The local file that a file: URI or a FileProvider content: URI names.</summary>
		internal abstract string FilePath { get; }

		sealed class StringUri : Uri
		{
			readonly string text;
			readonly string file;

			public StringUri(string text, string file)
			{
				this.text = text;
				this.file = file;
			}

			public override string Scheme
			{
				get
				{
					var colon = text.IndexOf(':');
					return colon < 0 ? null : text.Substring(0, colon);
				}
			}

			public override string Path => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : null;

			internal override string FilePath => file ?? (Scheme == "file" ? Path : null);

			public override string ToString() => text;
		}
	}

	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1,
	}

	/// <summary>The device's network: Connected and Type are set by the device.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public static bool Connected { get; set; } = true;
		public static ConnectivityType Type { get; set; } = ConnectivityType.Wifi;

		public NetworkInfo ActiveNetworkInfo => Connected ? new NetworkInfo(Type) : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(ConnectivityType type) { Type = type; }
		public bool IsConnected => true;
		public ConnectivityType Type { get; }
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				if (name != AndroidId)
					return null;
				var hash = 17L;
				foreach (var c in System.Environment.MachineName)
					hash = hash * 31 + c;
				return (hash & 0xFFFFFFFFFFFFL).ToString("x16");
			}
		}
	}

	public static class MediaStore
	{
		public static class Images
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

				public static class InterfaceConsts
				{
					public const string Data = "_data";
					public const string Id = "_id";
				}
			}

			public static class ImageColumns
			{
				public const string Orientation = "orientation";
			}
		}
	}

	public static class DocumentsContract
	{
		/// <summary>No document provider here: no URI is a document URI.</summary>
		public static string GetDocumentId(Android.Net.Uri documentUri) => throw new Java.Lang.IllegalArgumentException("Invalid URI: " + documentUri);
	}

	public static class OpenableColumns
	{
		public const string DisplayName = "_display_name";
		public const string Size = "_size";
	}
}

namespace Android.Util
{
	public interface IAttributeSet : Android.Runtime.IJavaObject
	{
		string GetAttributeValue(string namespaceUri, string name);
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }
		public float ScaledDensity { get; set; }
		public int DensityDpi { get; set; }
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				default: return value;
			}
		}
	}

	public static class Log
	{
		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Error(string tag, string msg) => Write("E", tag, msg);

		static int Write(string level, string tag, string msg)
		{
			System.Diagnostics.Debug.WriteLine($"{level}/{tag}: {msg}");
			return msg?.Length ?? 0;
		}
	}
}

namespace Android.Media
{
	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		FlipHorizontal = 2,
		Rotate180 = 3,
		FlipVertical = 4,
		Transpose = 5,
		Rotate90 = 6,
		Transverse = 7,
		Rotate270 = 8,
	}

	/// <summary>Reads no EXIF data: every tag answers its default.</summary>
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		public ExifInterface(string filename)
		{
			if (!File.Exists(filename))
				throw new FileNotFoundException(filename);
		}

		public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
	}
}
