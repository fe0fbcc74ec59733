// Device stand-in: the Android device that runs the app here. It launches the app's launcher activity through its lifecycle on a main thread (the main looper), shows the current screen as plain text and reads commands from stdin, one a line (see `help`).
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;
using AButton = Android.Widget.Button;
using AView = Android.Views.View;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using DatePicker = Xamarin.Forms.DatePicker;
using ListView = Xamarin.Forms.ListView;
using Switch = Xamarin.Forms.Switch;
using View = Xamarin.Forms.View;

namespace DeviceStandIn
{
	public class AndroidDevice
	{
		const string Help = @"commands (an element is named by its [number] or its text):
  tap ELEMENT            tap a button, row, toolbar item, switch, tab or dialog button (also: pick, answer)
  type ELEMENT = TEXT    type into a field (a picker takes an item's text, a date picker a date)
  done ELEMENT           press the keyboard's done key in a field
  back                   the back key (a dialog showing is cancelled)
                         while a dialog shows, only its elements and back act on the screen
  camera FILE            the camera sees this image file from now on
  scan FILE              the QR scanner on screen sees this image file
  library FILE           the photo picker that the app opened picks this image file
  offline | online       the network goes away or comes back
  home | open            the app goes to the background (OnPause, OnStop) or comes back (OnRestart, OnStart, OnResume)
  position LAT LON       the device's position (position none: no fix)
  wait [SECONDS]         let background work run (default 2 s), then show the screen
  screen | help | quit";

		readonly List<(string Name, Action<string> Type, Action Tap)> targets = new List<(string, Action<string>, Action)>();
		readonly List<string> messages = new List<string>();
		StringBuilder text;
		int? picker;
		(Dialog Dialog, int FirstTarget)? dialogShown;

		public Activity Activity { get; private set; }

		public AndroidDevice()
		{
			Toast.Shown += t => { lock (messages) messages.Add("toast: " + t); };
			Instrumentation.ActivityStarting += (context, intent, request) =>
			{
				lock (messages) messages.Add($"intent: {intent.Action} {intent.Data} {intent.Type}".TrimEnd());
				if (intent.Action == Android.Content.Intent.ActionGetContent)
					picker = request;
			};
		}

		/// <summary>The device's data folder (the app's preferences and cache, and in Documents, the personal folder, its databases and files) and its working folder.</summary>
		public static void UseFolders(string dataFolder, string workFolder)
		{
			if (workFolder != null)
			{
				Directory.CreateDirectory(workFolder);
				Directory.SetCurrentDirectory(workFolder);
			}
			var data = Path.GetFullPath(dataFolder ?? "data");
			Android.OS.Environment.DataDirectory = new Java.IO.File(data);
			Directory.CreateDirectory(Path.Combine(data, "Documents"));
			System.Environment.SetEnvironmentVariable("HOME", data);
		}

		/// <summary>Creates the app's launcher activity and takes it through OnCreate, OnStart and OnResume.</summary>
		public Activity Launch()
		{
			var type = Assembly.Load("HelpDesk.Droid").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Activity = (Activity)Activator.CreateInstance(type);
			Instrumentation.CallActivityOnCreate(Activity, null);
			Instrumentation.CallActivityOnStart(Activity);
			Instrumentation.CallActivityOnResume(Activity);
			return Activity;
		}

		/// <summary>The app leaves the screen: OnPause and OnStop, and OnDestroy when it has finished.</summary>
		public void Quit()
		{
			Instrumentation.CallActivityOnPause(Activity);
			Instrumentation.CallActivityOnStop(Activity);
			if (Activity.IsFinishing)
				Instrumentation.CallActivityOnDestroy(Activity);
		}

		public static void SetOnline(bool online)
		{
			Calbedex.Shared.Util.SimpleHttpClient.NetworkConnected = online;
			Android.Net.ConnectivityManager.Connected = online;
			((DeviceConnectivity)CrossConnectivity.Current).IsConnected = online;
		}

		/// <summary>The page that the user sees: the top popup, else the top modal page, else the main page.</summary>
		public static Page CurrentPage
		{
			get
			{
				var main = Application.Current?.MainPage;
				return (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? main?.Navigation.ModalStack.LastOrDefault() ?? main;
			}
		}

		/// <summary>Runs a command; answers what the device has to say about it, or null.</summary>
		public string Run(string line)
		{
			line = line.Trim();
			var space = line.IndexOf(' ');
			var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			Screen();
			if (dialogShown is var (shown, _) && new[] { "tap", "pick", "answer", "type", "done", "scan" }.Contains(verb))
			{
				var field = verb == "type" || verb == "done";
				var alert = shown as AlertDialog;
				if (verb == "scan" || Find(field ? rest.Split('=')[0].Trim() : rest, t => field ? t.Type != null : t.Tap != null).Name == null)
					return $"dialog \"{(string.IsNullOrEmpty(alert?.Title) ? alert?.Message ?? shown.GetType().Name : alert.Title)}\" is showing: only its elements and back act";
			}
			switch (verb)
			{
				case "":
				case "screen":
				case "wait":
					return null;
				case "help":
					return Help;
				case "tap":
				case "pick":
				case "answer":
					var target = Find(rest, t => t.Tap != null);
					if (target.Name == null)
						return "nothing to tap named " + rest;
					target.Tap();
					return null;
				case "type":
					var equals = rest.IndexOf('=');
					if (equals < 0)
						return "type ELEMENT = TEXT";
					var field = Find(rest.Substring(0, equals).Trim(), t => t.Type != null);
					if (field.Name == null)
						return "no field named " + rest.Substring(0, equals).Trim();
					field.Type(rest.Substring(equals + 1).Trim());
					return null;
				case "done":
					var entry = Find(rest, t => t.Type != null);
					if (entry.Name == null)
						return "no field named " + rest;
					entry.Type(null);
					return null;
				case "back":
					// Unlike Android, where back cancels a cancelable dialog through its cancel
					// listener and leaves a non-cancelable one showing, here back clicks the
					// dialog's negative button when it has one and otherwise dismisses it, whether
					// or not the dialog is cancelable.
					var dialog = Dialog.Showing.LastOrDefault();
					if (dialog == null)
						Activity.OnBackPressed();
					else if ((dialog as AlertDialog)?.GetButton(Android.Content.DialogButtonType.Negative) is AButton cancel)
						cancel.PerformClick();
					else
						dialog.Dismiss();
					return null;
				case "camera":
					Android.Hardware.Camera.PictureFile = Path.GetFullPath(rest);
					return File.Exists(rest) ? null : "no such file: " + rest;
				case "scan":
					var scanner = Descendants(CurrentPage).OfType<ZXingScannerView>().FirstOrDefault();
					if (scanner == null)
						return "no QR scanner on screen";
					return scanner.ScanImage(Path.GetFullPath(rest)) ? null : "no QR code seen";
				case "library":
					if (picker == null)
						return "no photo picker open";
					if (!File.Exists(rest))
						return "no such file: " + rest;
					// The picked image comes back as a file URI of its full path, whereas
					// Android's own pickers hand back content URIs.
					var picked = new Android.Content.Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(rest))));
					Instrumentation.CallActivityOnResult(Activity, picker.Value, Result.Ok, picked);
					picker = null;
					return null;
				case "home":
					Quit();
					return null;
				case "open":
					Instrumentation.CallActivityOnRestart(Activity);
					Instrumentation.CallActivityOnStart(Activity);
					Instrumentation.CallActivityOnResume(Activity);
					return null;
				case "offline":
				case "online":
					SetOnline(verb == "online");
					return null;
				case "position":
					var numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					((DeviceGeolocator)CrossGeolocator.Current).Position = numbers.Length == 2
						? new Position { Latitude = double.Parse(numbers[0], System.Globalization.CultureInfo.InvariantCulture), Longitude = double.Parse(numbers[1], System.Globalization.CultureInfo.InvariantCulture) }
						: null;
					return null;
				default:
					return "unknown command; try help";
			}
		}

		(string Name, Action<string> Type, Action Tap) Find(string name, Func<(string Name, Action<string> Type, Action Tap), bool> can)
		{
			name = name.Trim('[', ']');
			var first = dialogShown?.FirstTarget ?? 0;
			if (int.TryParse(name, out var number) && number > first && number <= targets.Count && can(targets[number - 1]))
				return targets[number - 1];
			var usable = targets.Skip(first).Where(can).ToList();
			var exact = usable.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
			return exact.Name != null ? exact : usable.FirstOrDefault(t => t.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		/// <summary>The screen as text; each element that can be used gets a number.</summary>
		public string Screen()
		{
			targets.Clear();
			dialogShown = null;
			text = new StringBuilder();
			var page = CurrentPage;
			if (page == null)
				return "(no page)";
			var shown = page;
			while (Shown(shown) is Page inner)
				shown = inner;
			var navigation = shown.Parent as NavigationPage;
			Line(0, $"== {(string.IsNullOrEmpty(shown.Title) ? shown.GetType().Name : shown.Title)}{(navigation?.Navigation.NavigationStack.Count > 1 ? "   (back goes back)" : "")} ==");
			var tabbed = page as TabbedPage ?? shown.Parent as TabbedPage;
			if (tabbed != null)
				Line(0, "tabs: " + string.Join("  ", tabbed.Children.Select(t => Target(t.Title, null, () => tabbed.CurrentPage = t))));
			var items = shown.ToolbarItems.Concat(page != shown ? page.ToolbarItems : Enumerable.Empty<ToolbarItem>()).Where(i => i.IsEnabled).ToList();
			if (items.Count > 0)
				Line(0, "toolbar: " + string.Join("  ", items.Select(i => Target(i.Text ?? (i.IconImageSource as FileImageSource)?.File, null, ((IMenuItemController)i).Activate))));
			Walk(shown, 0, false);
			foreach (var dialog in Dialog.Showing)
				ShowDialog(dialog);
			foreach (var alarm in AlarmManager.Scheduled)
				Line(0, $"alarm at {alarm.At:yyyy-MM-dd HH:mm}: {alarm.Operation.Intent.GetStringExtra("title")}");
			foreach (var notification in NotificationManager.Posted)
				Line(0, $"notification: {notification.Title}: {notification.Text}");
			return text.ToString();
		}

		/// <summary>The toasts shown and the intents started since the last call.</summary>
		public string Messages()
		{
			lock (messages)
			{
				var said = string.Concat(messages.Select(m => m + System.Environment.NewLine));
				messages.Clear();
				return said;
			}
		}

		static Page Shown(Page page) => page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;

		void Line(int depth, string line) => text.Append(' ', depth * 2).AppendLine(line);

		string Target(string name, Action<string> type, Action tap)
		{
			name = string.IsNullOrWhiteSpace(name) ? "?" : name.Trim().Replace('\n', ' ');
			targets.Add((name, type, tap));
			return $"[{targets.Count}] {name}";
		}

		/// <summary>A dialog and its elements; those of the last one shown are the only ones that can be used.</summary>
		void ShowDialog(Dialog dialog)
		{
			dialogShown = (dialog, targets.Count);
			var alert = dialog as AlertDialog;
			Line(0, $"dialog: {alert?.Title}" + (string.IsNullOrEmpty(alert?.Message) ? "" : " / " + alert.Message));
			var list = alert?.ListView;
			for (int i = 0; list != null && i < list.Adapter.Count; i++)
			{
				var position = i;
				// The item click reaches the list's listener with a null view, where on Android it
				// gets the row's view.
				Line(1, Target(list.Adapter.GetItem(i).ToString(), null, () => list.PerformItemClick(null, position, position)));
			}
			if (dialog.ContentView != null)
				WalkNative(dialog.ContentView, 1, false);
			var buttons = new[] { Android.Content.DialogButtonType.Positive, Android.Content.DialogButtonType.Neutral, Android.Content.DialogButtonType.Negative }
				.Select(b => alert?.GetButton(b)).Where(b => b != null).ToList();
			if (buttons.Count > 0)
				Line(1, string.Join("  ", buttons.Select(b => Target(b.Text, null, () => b.PerformClick()))));
		}

		/// <summary>The renderer of an element whose renderer comes from the app's libraries, or of an OpenGL view, created as the platform would when the element comes into view.</summary>
		static IVisualElementRenderer EnsureRenderer(VisualElement element)
		{
			var type = Registrar.Registered.GetHandlerTypeForObject(element);
			if (type == null || type.Assembly == typeof(Platform).Assembly && type != typeof(OpenGLViewRenderer) || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
				return null;
			var renderer = Platform.GetRenderer(element);
			if (renderer == null)
				Platform.SetRenderer(element, renderer = Platform.CreateRendererWithContext(element, Forms.Context));
			return renderer;
		}

		static IEnumerable<Element> Descendants(Element element) =>
			new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

		static string Texts(Element element) => string.Join(" ", Descendants(element).Select(e => e is Label l ? l.FormattedText?.ToString() ?? l.Text : e is Image i ? (i.Source as FileImageSource)?.File : null)
			.Where(t => !string.IsNullOrWhiteSpace(t)));

		/// <summary>True for a view with a tap recognizer, or a gesture view with a tap handler or command.</summary>
		static bool Tappable(View view)
		{
			if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
				return true;
			if (!(view is MR.Gestures.IGestureView))
				return false;
			for (var type = view.GetType(); type != null; type = type.BaseType)
			{
				if (type.Assembly != typeof(MR.Gestures.IGestureView).Assembly)
					continue;
				if (type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => f.GetValue(view) != null))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Every tap recognizer fires, whatever its NumberOfTapsRequired, while a real single tap
		/// on Android fires only the recognizers that need one tap.
		/// </summary>
		static void Tap(View view)
		{
			foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
				tap.SendTapped(view);
			(view as MR.Gestures.IGestureView)?.Tap(new Point(view.Width / 2, view.Height / 2));
		}

		void Walk(Element element, int depth, bool insideTarget)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			var renderer = element is VisualElement v ? EnsureRenderer(v) : null;
			if (element is View view && Tappable(view))
			{
				Line(depth, Target(Texts(view), null, () => Tap(view)));
				insideTarget = true;
			}
			switch (element)
			{
				case Label label:
					if (!insideTarget && !string.IsNullOrWhiteSpace(label.FormattedText?.ToString() ?? label.Text))
						Line(depth, label.FormattedText?.ToString() ?? label.Text);
					return;
				// Typing into an Entry, Editor or SearchBar sets its Text even when IsEnabled is
				// false, where a real disabled field takes no input; a null text stands for the
				// done or search key.
				case Entry entry:
					Line(depth, Target(entry.Placeholder, t => { if (t == null) ((IEntryController)entry).SendCompleted(); else entry.Text = t; }, null) + ": " + Masked(entry));
					return;
				case Editor editor:
					Line(depth, Target(editor.Placeholder ?? "text", t => { if (t == null) editor.SendCompleted(); else editor.Text = t; }, null) + ": " + editor.Text);
					return;
				case SearchBar search:
					Line(depth, Target(search.Placeholder ?? "search", t => { if (t == null) ((ISearchBarController)search).OnSearchButtonPressed(); else search.Text = t; }, null) + ": " + search.Text);
					return;
				case Button button:
					Line(depth, Target(button.Text ?? (button.ImageSource as FileImageSource)?.File, null, () => { if (button.IsEnabled) ((IButtonController)button).SendClicked(); }) + (button.IsEnabled ? "" : " (disabled)"));
					return;
				// The switch and the check box below flip even when they are disabled, unlike real
				// disabled controls, which ignore taps.
				case Switch toggle:
					Line(depth, Target("switch", null, () => toggle.IsToggled = !toggle.IsToggled) + (toggle.IsToggled ? ": on" : ": off"));
					return;
				case CheckBox check:
					Line(depth, Target("check box", null, () => check.IsChecked = !check.IsChecked) + (check.IsChecked ? ": on" : ": off"));
					return;
				// A text that matches no item sets SelectedIndex to -1 and so clears the
				// selection, which a real picker dialog offers no way to do.
				case Picker picker:
					Line(depth, Target(picker.Title ?? "picker", t => picker.SelectedIndex = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, t, StringComparison.OrdinalIgnoreCase))), null)
						+ ": " + picker.SelectedItem + "   (" + string.Join(", ", picker.Items) + ")");
					return;
				case DatePicker date:
					Line(depth, Target("date", t => date.Date = DateTime.Parse(t), null) + ": " + date.Date.ToString(date.Format));
					return;
				case TimePicker time:
					Line(depth, Target("time", t => time.Time = TimeSpan.Parse(t), null) + ": " + time.Time);
					return;
				case ActivityIndicator busy:
					if (busy.IsRunning)
						Line(depth, "(busy)");
					return;
				case ZXingScannerView _:
					Line(depth, "(QR scanner: scan FILE)");
					return;
				case ListView list:
					List(list, depth);
					return;
				case WebView web:
					Line(depth, "(web: " + ((web.Source as UrlWebViewSource)?.Url ?? "page") + ")");
					return;
				case Image _:
					return;
				case View _ when renderer != null && !(element is Layout) && !(element is ContentView):
					WalkNative(renderer.View, depth, insideTarget);
					return;
			}
			foreach (var child in ((IElementController)element).LogicalChildren)
				Walk(child, depth, insideTarget);
			if ((renderer?.View as ViewGroup)?.GetChildAt(0) is Android.Support.V4.Widget.SwipeRefreshLayout swipe)
			{
				if (swipe.Refreshing)
					Line(depth, "(busy)");
				else if (swipe.Enabled)
					Line(depth, Target("pull to refresh", null, swipe.Pull));
			}
		}

		static string Masked(Entry entry) => entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;

		void List(ListView list, int depth)
		{
			if (list.HeaderElement != null)
				Walk(list.HeaderElement, depth, false);
			ITemplatedItemsList<Cell> all = list.TemplatedItems;
			var groups = list.IsGroupingEnabled ? Enumerable.Range(0, all.Count).Select(all.GetGroup).ToList() : new List<ITemplatedItemsList<Cell>> { all };
			for (int g = 0; g < groups.Count; g++)
			{
				if (list.IsGroupingEnabled)
					Line(depth, "-- " + CellText(groups[g].HeaderContent) + " --");
				for (int i = 0; i < groups[g].Count; i++)
				{
					var cell = groups[g][i];
					int group = g, index = i;
					if (NativeCell(cell) is AView native)
					{
						WalkNative(native, depth + 1, false);
						continue;
					}
					Line(depth + 1, Target(CellText(cell), null, () =>
					{
						if (list.IsGroupingEnabled)
							list.NotifyRowTapped(group, index, cell);
						else
							list.NotifyRowTapped(index, cell);
					}));
				}
			}
			if (list.IsRefreshing)
				Line(depth, "(busy)");
			else if (list.IsPullToRefreshEnabled)
				Line(depth, Target("pull to refresh", null, ((IListViewController)list).SendRefreshing));
			if (list.FooterElement != null)
				Walk(list.FooterElement, depth, false);
		}

		/// <summary>The platform row of a cell whose renderer comes from the app's libraries, as its list would show it.</summary>
		static AView NativeCell(Cell cell)
		{
			var type = Registrar.Registered.GetHandlerTypeForObject(cell);
			if (type == null || type.Assembly == typeof(Platform).Assembly || !typeof(CellRenderer).IsAssignableFrom(type))
				return null;
			return ((CellRenderer)Activator.CreateInstance(type, true)).GetCell(cell, null, new Android.Widget.ListView(Forms.Context), Forms.Context);
		}

		static string CellText(Cell cell)
		{
			switch (cell)
			{
				case TextCell textCell: return string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)));
				case ViewCell viewCell when viewCell.View != null: return Texts(viewCell.View);
				default: return cell?.BindingContext?.ToString();
			}
		}

		/// <summary>A native view: texts, fields, switches and clickable views; a renderer's element inside is shown as an element.</summary>
		void WalkNative(AView view, int depth, bool insideTarget)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			if (view is Common.Droid.Controls.FormEntries.Container container)
			{
				for (int i = 0; i < container.ChildCount; i++)
					if (container.GetChildAt(i) is IVisualElementRenderer inner && inner.Element != null)
						Walk(inner.Element, depth, insideTarget);
				return;
			}
			switch (view)
			{
				case EditText edit:
					Line(depth, Target(edit.Hint ?? (edit.Parent as Android.Support.Design.Widget.TextInputLayout)?.Hint ?? "text", t => { if (t != null) edit.Text = t; }, null) + ": " + edit.Text);
					return;
				case CompoundButton compound:
					Line(depth, Target(string.IsNullOrEmpty(compound.Text) ? "switch" : compound.Text, null, () => compound.PerformClick()) + (compound.Checked ? ": on" : ": off"));
					return;
			}
			if (!view.Clickable && !insideTarget && view.GetType().GetMethod(nameof(AView.OnTouchEvent)).DeclaringType.Assembly != typeof(AView).Assembly)
			{
				Line(depth, Target(view.GetType().Name, null, () => Touch(view)));
				insideTarget = true;
			}
			if (view.Clickable && !insideTarget)
			{
				Line(depth, Target(NativeTexts(view), null, () => view.PerformClick()));
				insideTarget = true;
			}
			if (view is TextView textView && !insideTarget && !string.IsNullOrWhiteSpace(textView.Text))
				Line(depth, textView.Text);
			if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					WalkNative(group.GetChildAt(i), depth, insideTarget);
		}

		/// <summary>A finger goes down on the middle of a view that handles touches itself, and up again.</summary>
		static void Touch(AView view)
		{
			// Both events carry down and event time 0 and no movement between them, so code that
			// measures how long a press lasts sees an instant tap rather than a finger's real
			// timing.
			foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
				view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, view.Width / 2f, view.Height / 2f, 0));
		}

		static string NativeTexts(AView view)
		{
			if (view.Visibility != ViewStates.Visible)
				return null;
			var own = (view as TextView)?.Text;
			var group = view as ViewGroup;
			var children = group == null ? Enumerable.Empty<string>() : Enumerable.Range(0, group.ChildCount).Select(i => NativeTexts(group.GetChildAt(i)));
			return string.Join(" ", new[] { own }.Concat(children).Where(t => !string.IsNullOrWhiteSpace(t)));
		}

		/// <summary>Runs work on the main thread and waits for it; without a running looper it runs here.</summary>
		public static T OnMain<T>(Func<T> work)
		{
			var looper = Looper.MainLooper;
			if (!looper.IsLooping || Thread.CurrentThread == looper.Thread)
				return work();
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				new Handler(looper).Post(() =>
				{
					try { result = work(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null)
				throw new TargetInvocationException(error);
			return result;
		}

		/// <summary>Waits until the screen has stayed the same for a while (and shows no busy sign), at most the given time.</summary>
		public string Settle(TimeSpan atMost)
		{
			var watch = Stopwatch.StartNew();
			var last = OnMain(Screen);
			var stable = 0;
			while (watch.Elapsed < atMost && (stable < 3 || last.Contains("(busy)")))
			{
				Thread.Sleep(100);
				var now = OnMain(Screen);
				stable = now == last ? stable + 1 : 0;
				last = now;
			}
			return last;
		}

		static int Main(string[] args)
		{
			string data = null, work = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data")
					data = args[i + 1];
				else if (args[i] == "--workdir")
					work = args[i + 1];
			}
			if (args.Contains("--help"))
			{
				Console.WriteLine("Device [--data FOLDER] [--workdir FOLDER] [--offline]   (data defaults to ./data; --offline: the app starts without network; commands: type help)");
				return 0;
			}
			UseFolders(data, work);
			SetOnline(!args.Contains("--offline"));
			var device = new AndroidDevice();
			var exit = 0;
			var commands = new Thread(() =>
			{
				try
				{
					while (!Looper.MainLooper.IsLooping)
						Thread.Sleep(10);
					OnMain(device.Launch);
					Console.Write(device.Settle(TimeSpan.FromSeconds(5)) + device.Messages());
					string line;
					while ((line = Console.ReadLine()) != null)
					{
						Console.WriteLine("> " + line);
						if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
							break;
						var answer = OnMain(() => device.Run(line));
						if (answer != null)
							Console.WriteLine(answer);
						if (line.Trim().StartsWith("wait", StringComparison.OrdinalIgnoreCase))
							Thread.Sleep(TimeSpan.FromSeconds(double.TryParse(line.Trim().Substring(4), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 2));
						Console.Write(device.Settle(TimeSpan.FromSeconds(5)) + device.Messages());
						if (device.Activity.IsFinishing)
							break;
					}
					OnMain(() => { device.Quit(); return 0; });
					Console.WriteLine("(the app stopped)");
					Console.Write(OnMain(device.Screen) + device.Messages());
				}
				catch (Exception e)
				{
					Console.WriteLine("(the app crashed: " + (e is TargetInvocationException ? e.InnerException : e) + ")");
					exit = 1;
				}
				Looper.MainLooper.Quit();
			}) { IsBackground = true };
			commands.Start();
			try
			{
				Looper.Loop();
			}
			catch (Exception e)
			{
				Console.WriteLine("(the app crashed: " + e + ")");
				return 1;
			}
			return exit;
		}
	}
}
