// Stand-in for Xamarin.Forms.Platform.Android's start: Forms.Init makes Xamarin.Forms run headless on the device (platform services, device info, main-thread dispatch through the main looper, timers, system resources, and the registration of the renderers, effects and dependencies that assemblies export), and FormsAppCompatActivity hosts the application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
	}

	public static class Forms
	{
		static Context context;

		[Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
		public static Context Context => context;

		public static bool IsInitialized { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			context = activity;
			if (IsInitialized)
				return;
			LoadReferences(activity.GetType().Assembly, new HashSet<string>());
			Device.PlatformServices = new PlatformServices();
			Device.Info = new DeviceInfo();
			// Always phone and left-to-right here, unlike Xamarin.Forms, which picks tablet or
			// phone from the screen's smallest width and the flow direction from the device's
			// layout direction.
			Device.SetIdiom(TargetIdiom.Phone);
			Device.SetFlowDirection(FlowDirection.LeftToRight);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			Android.Runtime.ResourceIdManager.UpdateIdValues();
			IsInitialized = true;
		}

		/// <summary>Loads the app's referenced assemblies as Android does, so that their exports are registered.</summary>
		static void LoadReferences(Assembly assembly, HashSet<string> seen)
		{
			foreach (var name in assembly.GetReferencedAssemblies())
			{
				if (!seen.Add(name.Name))
					continue;
				try { LoadReferences(Assembly.Load(name), seen); }
				catch (Exception) { }
			}
		}

		class DeviceInfo : Xamarin.Forms.Internals.DeviceInfo
		{
			/// <summary>
			/// Orientation stays Portrait here, unlike Xamarin.Forms, which updates it as the
			/// device rotates.
			/// </summary>
			public DeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }

			static Android.Util.DisplayMetrics Metrics => Android.Content.Res.Resources.System.DisplayMetrics;
			public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
			public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
			public override double ScalingFactor => Metrics.Density;
		}

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			/// <summary>
			/// An empty dictionary, unlike Xamarin.Forms, whose provider fills the Device.Styles
			/// keys such as TitleStyle.
			/// </summary>
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => Looper.MainLooper.IsLooping && Thread.CurrentThread != Looper.MainLooper.Thread;

			public string RuntimePlatform => Device.Android;

			/// <summary>
			/// Always Light, unlike Xamarin.Forms, which reads the device's night mode.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);

			public Ticker CreateTicker() => new LooperTicker();

			/// <summary>This assembly first, so that the app's exports override its own.</summary>
			public Assembly[] GetAssemblies()
			{
				var own = typeof(Forms).Assembly;
				return new[] { own }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != own && !a.IsDynamic)).ToArray();
			}

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input)
			{
				using (var md5 = MD5.Create())
					return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
			}

			/// <summary>
			/// Ignores targetElementType and useOldSizes, which Xamarin.Forms uses to choose the
			/// size; here Micro gives 10 whatever the element.
			/// </summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Small: return 14;
					case NamedSize.Medium: return 17;
					case NamedSize.Large: return 22;
					case NamedSize.Body: return 16;
					case NamedSize.Caption: return 12;
					case NamedSize.Header: return 96;
					case NamedSize.Title: return 24;
					case NamedSize.Subtitle: return 16;
					default: return 14;
				}
			}

			public Color GetNamedColor(string name) => Color.Default;

			public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
			{
				using (var client = new HttpClient())
				{
					var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						return null;
					return new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				}
			}

			public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage(Path.Combine(Android.OS.Environment.DataDirectory.Path, "files", ".config"));

			public void OpenUriAction(Uri uri)
			{
				var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString()));
				intent.AddFlags(ActivityFlags.NewTask);
				Context.StartActivity(intent);
			}

			public void QuitApplication() => (Context as Android.App.Activity)?.Finish();

			/// <summary>The callback runs on the main thread at each interval until it returns false.</summary>
			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => new Handler(Looper.MainLooper).Post(() =>
				{
					if (callback())
						timer.Change(interval, Timeout.InfiniteTimeSpan);
					else
						timer.Dispose();
				}), null, Timeout.Infinite, Timeout.Infinite);
				timer.Change(interval, Timeout.InfiniteTimeSpan);
			}

			/// <summary>Each native view has no size of its own here: a view measures as its renderer does, else as nothing.</summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
			{
				var renderer = Platform.Android.Platform.GetRenderer(view);
				if (renderer == null)
					return new SizeRequest(Size.Zero);
				var density = Android.Content.Res.Resources.System.DisplayMetrics.Density;
				int Spec(double constraint) => double.IsPositiveInfinity(constraint)
					? Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified)
					: Android.Views.View.MeasureSpec.MakeMeasureSpec((int)(constraint * density), Android.Views.MeasureSpecMode.AtMost);
				var request = renderer.GetDesiredSize(Spec(widthConstraint), Spec(heightConstraint));
				return new SizeRequest(new Size(request.Request.Width / density, request.Request.Height / density), new Size(request.Minimum.Width / density, request.Minimum.Height / density));
			}
		}

		/// <summary>Sends the animation frames on the main thread, one each 16 ms while enabled.</summary>
		class LooperTicker : Ticker
		{
			Timer timer;

			protected override void EnableTimer()
			{
				timer?.Dispose();
				timer = new Timer(_ => new Handler(Looper.MainLooper).Post(() => SendSignals()), null, 16, 16);
			}

			protected override void DisableTimer()
			{
				timer?.Dispose();
				timer = null;
			}
		}

		class IsolatedStorage : IIsolatedStorageFile
		{
			readonly string root;
			public IsolatedStorage(string root) { this.root = root; }

			string Full(string path) => Path.Combine(root, path);

			public Task CreateDirectoryAsync(string path)
			{
				Directory.CreateDirectory(Full(path));
				return Task.CompletedTask;
			}

			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
				return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
			}
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// The activity that hosts the application: it keeps the application, sets it as the
	/// current one, hands it the activity's lifecycle (start, sleep, resume) and the back key,
	/// and shows its pages through a Platform.
	/// </summary>
	public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
	{
		enum State { None, OnCreate, OnStart, OnResume, OnPause, OnStop, OnRestart, OnDestroy }

		Application application;
		Platform platform;
		State previous, current;

		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		protected void LoadApplication(Application application)
		{
			this.application = application ?? throw new ArgumentNullException(nameof(application));
			Application.SetCurrentApplication(application);
			platform = new Platform(this, application);
			if (current == State.OnStart || current == State.OnResume)
				application.SendStart();
		}

		void SetState(State state)
		{
			previous = current;
			current = state;
			if (application == null)
				return;
			if (previous == State.OnCreate && current == State.OnStart)
				application.SendStart();
			else if (previous == State.OnRestart && current == State.OnStart)
				application.SendResume();
			else if (previous == State.OnPause && current == State.OnStop)
				application.SendSleep();
		}

		protected internal override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetState(State.OnCreate);
		}

		protected internal override void OnStart()
		{
			base.OnStart();
			SetState(State.OnStart);
		}

		protected internal override void OnResume()
		{
			base.OnResume();
			SetState(State.OnResume);
		}

		protected internal override void OnPause()
		{
			base.OnPause();
			SetState(State.OnPause);
		}

		protected internal override void OnStop()
		{
			base.OnStop();
			SetState(State.OnStop);
		}

		protected internal override void OnRestart()
		{
			base.OnRestart();
			SetState(State.OnRestart);
		}

		protected internal override void OnDestroy()
		{
			platform?.Dispose();
			base.OnDestroy();
			SetState(State.OnDestroy);
		}

		public override void OnBackPressed()
		{
			if (platform?.SendBackButtonPressed() == true)
				return;
			base.OnBackPressed();
		}
	}
}
