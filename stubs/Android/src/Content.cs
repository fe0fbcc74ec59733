// Stand-in for Android.Content (contexts, intents, content resolver, shared preferences kept in a file of the device), Android.Content.PM/Res and Android.Database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Views.InputMethods;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
	}

	[Flags]
	public enum ActivityFlags
	{
		NoHistory = 0x40000000,
		NewTask = 0x10000000,
		ExcludeFromRecents = 0x00800000,
		GrantReadUriPermission = 0x00000001,
	}

	public enum TrimMemory
	{
		RunningModerate = 5,
		RunningLow = 10,
		RunningCritical = 15,
		UiHidden = 20,
		Background = 40,
		Moderate = 60,
		Complete = 80,
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string AlarmService = "alarm";
		public const string ClipboardService = "clipboard";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string NotificationService = "notification";
		public const string WindowService = "window";

		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
		static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
		static readonly ContentResolver contentResolver = new ContentResolver();
		static readonly PackageManager packageManager = new PackageManager();

		public virtual Resources Resources => Resources.System;
		public virtual ContentResolver ContentResolver => contentResolver;
		public virtual Context ApplicationContext => Application.Context ?? this;
		public virtual Context BaseContext => this;
		public virtual string PackageName => PackageManager.Package;
		public virtual PackageManager PackageManager => packageManager;
		public virtual Java.IO.File CacheDir => Directory(Path.Combine(Android.OS.Environment.DataDirectory.Path, "cache"));
		public virtual Java.IO.File FilesDir => Directory(Path.Combine(Android.OS.Environment.DataDirectory.Path, "files"));

		static Java.IO.File Directory(string path)
		{
			System.IO.Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			lock (services)
			{
				if (!services.TryGetValue(name, out var service))
				{
					switch (name)
					{
						case ActivityService: service = new ActivityManager(); break;
						case AlarmService: service = new AlarmManager(); break;
						case NotificationService: service = new NotificationManager(); break;
						case ClipboardService: service = new ClipboardManager(); break;
						case ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
						case InputMethodService: service = new InputMethodManager(); break;
						case WindowService: service = new Android.Views.WindowManager(); break;
						default: return null;
					}
					services[name] = service;
				}
				return service;
			}
		}

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			var file = Path.Combine(Android.OS.Environment.DataDirectory.Path, "shared_prefs", name + ".xml");
			lock (preferences)
			{
				if (!preferences.TryGetValue(file, out var prefs))
					preferences[file] = prefs = new SharedPreferences(file);
				return prefs;
			}
		}

		public virtual void StartActivity(Intent intent) => Instrumentation.Start(this, intent, -1);

		/// <summary>
		/// No receivers exist in this stub. A broadcast only raises
		/// Instrumentation.ActivityStarting with request code -1, the same event StartActivity
		/// raises, where Android would deliver it to matching receivers.
		/// </summary>
		public virtual void SendBroadcast(Intent intent) => Instrumentation.Start(this, intent, -1);

		/// <summary>
		/// Every permission counts as granted here, while Android answers Denied for a dangerous
		/// permission that the user has not granted.
		/// </summary>
		public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;
	}

	public class ContextWrapper : Context
	{
	}

	public class ClipboardManager : Android.Text.ClipboardManager
	{
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		readonly Dictionary<string, object> extras = new Dictionary<string, object>();
		readonly List<string> categories = new List<string>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		/// <summary>
		/// The context is ignored and the activity type itself is kept as Component.
		/// Xamarin.Android instead keeps a ComponentName built from the context's package and the
		/// class.
		/// </summary>
		public Intent(Context packageContext, Type type) { Component = type; }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ClipData ClipData { get; set; }
		public ActivityFlags Flags { get; set; }
		public Type Component { get; }
		public IList<string> Categories => categories;

		public Intent AddCategory(string category) { categories.Add(category); return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }

		public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, Java.Lang.Object value) { extras[name] = value; return this; }

		public bool HasExtra(string name) => extras.ContainsKey(name);
		public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
		public string[] GetStringArrayExtra(string name) => extras.TryGetValue(name, out var v) ? v as string[] : null;
		public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
		public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}
	}

	public class ClipData : Java.Lang.Object
	{
		readonly List<Item> items = new List<Item>();

		public ClipData(string label, Item item)
		{
			Label = label;
			items.Add(item);
		}

		public string Label { get; }
		public int ItemCount => items.Count;
		public Item GetItemAt(int index) => items[index];
		public void AddItem(Item item) => items.Add(item);

		public class Item : Java.Lang.Object
		{
			public Item(Android.Net.Uri uri) { Uri = uri; }
			public Android.Net.Uri Uri { get; }
		}
	}

	/// <summary>
	/// Opens file: and content: URIs as the files they name (content URIs are those that
	/// FileProvider made), and answers the columns that the callers ask of such a file.
	/// </summary>
	public class ContentResolver : Java.Lang.Object
	{
		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			var path = uri?.FilePath ?? throw new FileNotFoundException(uri?.ToString());
			return new FileStream(path, FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// The selection, its arguments and the sort order are ignored. A query on an existing file
		/// answers one row built from its path, where Android hands the query to the content
		/// provider.
		/// </summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var path = uri?.FilePath;
			if (path == null || !File.Exists(path))
				return new Cursor(projection, null);
			var row = projection.Select(column =>
			{
				switch (column)
				{
					case Android.Provider.OpenableColumns.DisplayName: return (object)Path.GetFileName(path);
					case Android.Provider.OpenableColumns.Size: return new FileInfo(path).Length;
					case Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data: return path;
					case Android.Provider.MediaStore.Images.ImageColumns.Orientation: return 0;
					default: return null;
				}
			}).ToArray();
			return new Cursor(projection, row);
		}

		class Cursor : Java.Lang.Object, ICursor
		{
			readonly string[] columns;
			readonly object[] row;
			bool onRow;

			public Cursor(string[] columns, object[] row)
			{
				this.columns = columns ?? new string[0];
				this.row = row;
			}

			public bool MoveToFirst() => onRow = row != null;
			public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
			public string GetString(int columnIndex) => Value(columnIndex)?.ToString();
			public int GetInt(int columnIndex) => Convert.ToInt32(Value(columnIndex) ?? 0);
			public void Close() => onRow = false;

			object Value(int columnIndex)
			{
				if (!onRow)
					throw new InvalidOperationException("cursor is not on a row");
				return row[columnIndex];
			}
		}
	}

	public interface ISharedPreferences : Android.Runtime.IJavaObject
	{
		ISharedPreferencesEditor Edit();
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		int GetInt(string key, int defValue);
	}

	public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutInt(string key, int value);
		bool Commit();
	}

	/// <summary>
	/// Preferences stored as Android stores them: one XML file per name under shared_prefs of
	/// the app's data folder, read on first use and written on each commit.
	/// </summary>
	class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly string file;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public SharedPreferences(string file)
		{
			this.file = file;
			if (!File.Exists(file))
				return;
			// Only string, boolean and int entries are read back. The long, float and string-set
			// entries that Android also stores are skipped, and the Put methods cover only these
			// three types.
			foreach (var e in XDocument.Load(file).Root.Elements())
			{
				var key = (string)e.Attribute("name");
				switch (e.Name.LocalName)
				{
					case "string": values[key] = e.Value; break;
					case "boolean": values[key] = (bool)e.Attribute("value"); break;
					case "int": values[key] = (int)e.Attribute("value"); break;
				}
			}
		}

		public ISharedPreferencesEditor Edit() => new Editor(this);
		public string GetString(string key, string defValue) => Get(key, defValue);
		public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
		public int GetInt(string key, int defValue) => Get(key, defValue);

		T Get<T>(string key, T defValue)
		{
			lock (values)
			{
				if (!values.TryGetValue(key, out var value))
					return defValue;
				if (value is T t)
					return t;
				throw new InvalidCastException($"{key} is not a {typeof(T).Name}");
			}
		}

		bool Commit(Dictionary<string, object> changes)
		{
			lock (values)
			{
				foreach (var change in changes)
				{
					if (change.Value == null)
						values.Remove(change.Key);
					else
						values[change.Key] = change.Value;
				}
				var map = new XElement("map", values.Select(v =>
					v.Value is string s ? new XElement("string", new XAttribute("name", v.Key), s)
					: new XElement(v.Value is bool ? "boolean" : "int", new XAttribute("name", v.Key), new XAttribute("value", v.Value is bool b ? (b ? "true" : "false") : v.Value.ToString()))));
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(file);
				return true;
			}
		}

		class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();
			public Editor(SharedPreferences prefs) { this.prefs = prefs; }
			public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = value; return this; }
			public bool Commit() => prefs.Commit(changes);
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	/// <summary>
	/// Reads the package name and version from the AndroidManifest.xml that the app's assembly
	/// embeds; the app is the assembly of the running activity.
	/// </summary>
	public class PackageManager : Java.Lang.Object
	{
		XElement manifest;

		XElement Manifest
		{
			get
			{
				if (manifest == null)
				{
					// The manifest is read once from an embedded resource of Application.Context's
					// assembly and then kept. If no activity exists yet or the resource is absent,
					// an empty manifest is kept for good, and Package falls back on the assembly
					// name.
					var asm = Application.Context?.GetType().Assembly;
					using (var stream = asm?.GetManifestResourceStream("AndroidManifest.xml"))
						manifest = stream == null ? new XElement("manifest") : XElement.Load(stream);
				}
				return manifest;
			}
		}

		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

		internal string Package => (string)Manifest.Attribute("package") ?? Application.Context?.GetType().Assembly.GetName().Name;

		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			// Only the app's own package is known, so any other name throws NameNotFoundException,
			// where Android answers for every installed package. Flags are ignored, and a missing
			// versionName or versionCode reads as 1.0 or 1.
			if (packageName != Package)
				throw new NameNotFoundException(packageName);
			return new PackageInfo
			{
				PackageName = packageName,
				VersionName = (string)Manifest.Attribute(android + "versionName") ?? "1.0",
				VersionCode = (int?)Manifest.Attribute(android + "versionCode") ?? 1,
			};
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}
}

namespace Android.Content.Res
{
	public partial class Resources : Java.Lang.Object
	{
		public static Resources System { get; } = new Resources();

		public Android.Util.DisplayMetrics DisplayMetrics { get; } = Android.Views.Display.Metrics();

		/// <summary>The app's and libraries' resources by name; the framework's are not here (0).</summary>
		public int GetIdentifier(string name, string defType, string defPackage) => defPackage == "android" ? 0 : ResourceTable.Id(defType, name);

		public int GetDimensionPixelSize(int id) => ResourceTable.Dimension(ResourceTable.Value(id, "dimen"));

		public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(ResourceTable.Value(id, "color"));
	}
}

namespace Android.Database
{
	public interface ICursor : Android.Runtime.IJavaObject
	{
		bool MoveToFirst();
		int GetColumnIndex(string columnName);
		string GetString(int columnIndex);
		int GetInt(int columnIndex);
		void Close();
	}
}
