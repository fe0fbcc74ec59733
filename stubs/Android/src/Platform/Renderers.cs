// Stand-in for the renderer side of Xamarin.Forms.Platform.Android: the Platform that hosts the pages (modal navigation, appearing, alerts and action sheets as dialogs, the back key, renderer lookup), the renderer and effect base classes, the stock renderers that the Android code derives from, and the extension methods it calls. Renderers keep their element and native view and draw nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Page), typeof(Xamarin.Forms.Platform.Android.PageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(Xamarin.Forms.Platform.Android.LabelRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Button), typeof(Xamarin.Forms.Platform.Android.ButtonRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(Xamarin.Forms.Platform.Android.EntryRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Image), typeof(Xamarin.Forms.Platform.Android.ImageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(Xamarin.Forms.Platform.Android.ListViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.SearchBar), typeof(Xamarin.Forms.Platform.Android.SearchBarRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Xamarin.Forms.Platform.Android.WebViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ActivityIndicator), typeof(Xamarin.Forms.Platform.Android.ActivityIndicatorRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Cell), typeof(Xamarin.Forms.Platform.Android.CellRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.OpenGLView), typeof(Xamarin.Forms.Platform.Android.OpenGLViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
	public interface IVisualElementRenderer : IRegisterable, IDisposable
	{
		VisualElement Element { get; }
		AViewGroup ViewGroup { get; }
		AView View { get; }
		event EventHandler<VisualElementChangedEventArgs> ElementChanged;
		SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);
		void SetElement(VisualElement element);
		void UpdateLayout();
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement NewElement { get; }
		public TElement OldElement { get; }
	}

	public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
	{
		public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
	}

	/// <summary>
	/// Hosts the application's pages: it is the application's modal navigation, sends
	/// Appearing and Disappearing as pages come into view (with their renderers) and leave it (the top page and, down
	/// through navigation, tabbed and flyout pages, each one's current page), shows the pages'
	/// alerts and action sheets as dialogs, and answers the back key.
	/// </summary>
	public class Platform : BindableObject, INavigation, IDisposable
	{
		/// <summary>An element with a renderer is platform-enabled: its page's alerts and action sheets go out.</summary>
		public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), default(IVisualElementRenderer),
			propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).IsPlatformEnabled = newValue != null);

		readonly Context context;
		readonly Application application;
		readonly List<Page> modals = new List<Page>();
		List<Page> shown = new List<Page>();
		Page page;

		internal Platform(Context context, Application application)
		{
			this.context = context;
			this.application = application;
			application.NavigationProxy.Inner = this;
			application.PropertyChanged += ApplicationPropertyChanged;
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, arguments) => ShowAlert(context, arguments));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (sender, arguments) => ShowActionSheet(context, arguments));
			SetPage(application.MainPage);
		}

		/// <summary>A page's alert, as an alert dialog: accept answers true, cancel false.</summary>
		static void ShowAlert(Context context, AlertArguments arguments)
		{
			var dialog = new global::Android.App.AlertDialog(context) { Title = arguments.Title, Message = arguments.Message, Cancelable = false };
			if (arguments.Accept != null)
				dialog.SetButton(DialogButtonType.Positive, arguments.Accept, (s, e) => arguments.SetResult(true));
			if (arguments.Cancel != null)
				dialog.SetButton(DialogButtonType.Negative, arguments.Cancel, (s, e) => arguments.SetResult(false));
			dialog.Show();
		}

		/// <summary>A page's action sheet, as a dialog listing its buttons, with the destruction and cancel buttons below; each answers its own text.</summary>
		static void ShowActionSheet(Context context, ActionSheetArguments arguments)
		{
			var dialog = new global::Android.App.AlertDialog(context) { Title = arguments.Title, Cancelable = false };
			var items = (arguments.Buttons ?? Enumerable.Empty<string>()).ToArray();
			dialog.SetItems(items, -1, (s, e) =>
			{
				dialog.Dismiss();
				arguments.SetResult(items[e.Which]);
			});
			if (arguments.Destruction != null)
				dialog.SetButton(DialogButtonType.Positive, arguments.Destruction, (s, e) => arguments.SetResult(arguments.Destruction));
			if (arguments.Cancel != null)
				dialog.SetButton(DialogButtonType.Negative, arguments.Cancel, (s, e) => arguments.SetResult(arguments.Cancel));
			dialog.Show();
		}

		Page Top => modals.LastOrDefault() ?? page;

		void ApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Application.MainPage))
				SetPage(application.MainPage);
		}

		void SetPage(Page newPage)
		{
			if (newPage == page)
				return;
			modals.Clear();
			page = newPage;
			UpdateShown();
		}

		static Page Shown(Page container) => container is FlyoutPage flyout ? flyout.Detail : (container as IPageContainer<Page>)?.CurrentPage;

		/// <summary>Pages that left the view disappear, the deepest first; pages that came into view get their renderer and appear.</summary>
		void UpdateShown()
		{
			var chain = new List<Page>();
			for (var p = Top; p != null && !chain.Contains(p); p = Shown(p))
				chain.Add(p);
			foreach (var p in shown)
				p.PropertyChanged -= ShownPropertyChanged;
			foreach (var p in Enumerable.Reverse(shown).Where(p => !chain.Contains(p)).ToList())
				((IPageController)p).SendDisappearing();
			foreach (var p in chain.Where(p => !shown.Contains(p)).ToList())
			{
				if (GetRenderer(p) == null)
					SetRenderer(p, CreateRendererWithContext(p, context));
				((IPageController)p).SendAppearing();
			}
			foreach (var p in chain)
				p.PropertyChanged += ShownPropertyChanged;
			shown = chain;
		}

		void ShownPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail))
				UpdateShown();
		}

		public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

		public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

		public static IVisualElementRenderer CreateRenderer(VisualElement element) => CreateRendererWithContext(element, Forms.Context);

		public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
		{
			var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
			renderer.SetElement(element);
			return renderer;
		}

		internal bool SendBackButtonPressed()
		{
			var top = Top;
			if (top == null)
				return false;
			if (top.SendBackButtonPressed())
				return true;
			if (modals.Count == 0)
				return false;
			application.NavigationProxy.PopModalAsync();
			return true;
		}

		public IReadOnlyList<Page> ModalStack => modals;
		public IReadOnlyList<Page> NavigationStack => new List<Page>();

		public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

		/// <summary>
		/// Adds the modal and completes at once, ignoring animated, unlike Xamarin.Forms, which
		/// completes the task only after the modal page has been shown.
		/// </summary>
		public Task PushModalAsync(Page modal, bool animated)
		{
			modals.Add(modal);
			UpdateShown();
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		public Task<Page> PopModalAsync(bool animated)
		{
			if (modals.Count == 0)
				throw new InvalidOperationException("PopModalAsync failed because the modal stack is empty.");
			var modal = modals[modals.Count - 1];
			modals.RemoveAt(modals.Count - 1);
			UpdateShown();
			return Task.FromResult(modal);
		}

		const string Global = "is not supported globally on Android, please use a NavigationPage.";
		public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("InsertPageBefore " + Global);
		public Task<Page> PopAsync() => throw new InvalidOperationException("PopAsync " + Global);
		public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException("PopAsync " + Global);
		public Task PopToRootAsync() => throw new InvalidOperationException("PopToRootAsync " + Global);
		public Task PopToRootAsync(bool animated) => throw new InvalidOperationException("PopToRootAsync " + Global);
		public Task PushAsync(Page root) => throw new InvalidOperationException("PushAsync " + Global);
		public Task PushAsync(Page root, bool animated) => throw new InvalidOperationException("PushAsync " + Global);
		public void RemovePage(Page page) => throw new InvalidOperationException("RemovePage " + Global);

		public void Dispose()
		{
			application.PropertyChanged -= ApplicationPropertyChanged;
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			foreach (var p in shown)
				p.PropertyChanged -= ShownPropertyChanged;
			if (application.NavigationProxy.Inner == this)
				application.NavigationProxy.Inner = null;
		}
	}

	public abstract class VisualElementRenderer<TElement> : FrameLayout, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
	{
		[Obsolete("This constructor is obsolete as of version 2.5. Please use VisualElementRenderer(Context) instead.")]
		protected VisualElementRenderer() : this(Forms.Context) { }

		protected VisualElementRenderer(Context context) : base(context) { }

		public TElement Element { get; private set; }
		protected bool AutoPackage { get; set; } = true;

		VisualElement IVisualElementRenderer.Element => Element;
		public AViewGroup ViewGroup => this;
		public AView View => this;

		public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

		void IVisualElementRenderer.SetElement(VisualElement element)
		{
			if (!(element is TElement))
				throw new ArgumentException($"element is not of type {typeof(TElement).Name}", nameof(element));
			SetElement((TElement)element);
		}

		public void SetElement(TElement element)
		{
			var oldElement = Element;
			if (oldElement != null)
			{
				oldElement.PropertyChanged -= OnElementPropertyChanged;
				((IElementController)oldElement).EffectControlProvider = null;
			}
			Element = element;
			if (element != null)
				element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
			if (element != null)
				((IElementController)element).EffectControlProvider = this;
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
			ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

		void IEffectControlProvider.RegisterEffect(Effect effect)
		{
			if (effect is PlatformEffect platformEffect)
				OnRegisterEffect(platformEffect);
		}

		protected virtual void OnRegisterEffect(PlatformEffect effect)
		{
			effect.SetContainer(this);
			effect.SetControl(this);
		}

		public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
		{
			Measure(widthConstraint, heightConstraint);
			return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight));
		}

		/// <summary>Lays the native view out at the element's bounds, in pixels.</summary>
		public void UpdateLayout()
		{
			if (Element == null)
				return;
			var density = Resources.DisplayMetrics.Density;
			var bounds = Element.Bounds;
			Layout((int)(bounds.X * density), (int)(bounds.Y * density), (int)(bounds.Right * density), (int)(bounds.Bottom * density));
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenOverAll(l, t, r, b);

		protected override void Dispose(bool disposing)
		{
			if (disposing && Element != null)
			{
				Element.PropertyChanged -= OnElementPropertyChanged;
				if (Platform.GetRenderer(Element) == this)
					Platform.SetRenderer(Element, null);
			}
			base.Dispose(disposing);
		}
	}

	public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
	{
		[Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
		protected ViewRenderer() { }

		protected ViewRenderer(Context context) : base(context) { }

		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			if (Control != null)
				RemoveView(Control);
			Control = control;
			if (control != null)
				AddView(control);
		}

		protected override void OnRegisterEffect(PlatformEffect effect)
		{
			base.OnRegisterEffect(effect);
			effect.SetControl(Control);
		}

		public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
		{
			if (Control == null)
				return base.GetDesiredSize(widthConstraint, heightConstraint);
			Control.Measure(widthConstraint, heightConstraint);
			return new SizeRequest(new Size(Control.MeasuredWidth, Control.MeasuredHeight));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Control != null)
			{
				RemoveView(Control);
				Control.Dispose();
				Control = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>The renderer of an element that no other renderer is registered for.</summary>
	public class DefaultRenderer : VisualElementRenderer<VisualElement>
	{
		public DefaultRenderer(Context context) : base(context) { }
	}

	public class PageRenderer : VisualElementRenderer<Page>
	{
		public PageRenderer(Context context) : base(context) { }
	}

	public class LabelRenderer : ViewRenderer<Label, TextView>
	{
		[Obsolete]
		public LabelRenderer() { }
		public LabelRenderer(Context context) : base(context) { }

		/// <summary>
		/// Copies only Text, unlike Xamarin.Forms, whose label renderer also maps font, text color,
		/// alignment and formatted text.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl(new TextView(Context));
			Control.Text = e.NewElement.Text;
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == Label.TextProperty.PropertyName && Control != null)
				Control.Text = Element.Text;
		}
	}

	public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
	{
		[Obsolete]
		public ButtonRenderer() { }
		public ButtonRenderer(Context context) : base(context) { }

		/// <summary>
		/// Text is copied only when an element is set; later changes to the Button's Text, and its
		/// font, colors and image, are not mapped as Xamarin.Forms maps them.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
			{
				SetNativeControl(new global::Android.Widget.Button(Context));
				Control.Click += (s, a) => ((IButtonController)Element)?.SendClicked();
			}
			Control.Text = e.NewElement.Text;
		}
	}

	public class EntryRenderer : ViewRenderer<Entry, EditText>
	{
		[Obsolete]
		public EntryRenderer() { }
		public EntryRenderer(Context context) : base(context) { }

		/// <summary>
		/// Text and Placeholder are copied only when an element is set; later changes on the Entry
		/// do not reach the EditText, unlike Xamarin.Forms.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
			{
				SetNativeControl(new EditText(Context));
				Control.TextChanged += (s, a) => ((IElementController)Element)?.SetValueFromRenderer(Entry.TextProperty, Control.Text);
			}
			Control.Text = e.NewElement.Text;
			Control.Hint = e.NewElement.Placeholder;
		}
	}

	public class ImageRenderer : ViewRenderer<Image, ImageView>
	{
		[Obsolete]
		public ImageRenderer() { }
		public ImageRenderer(Context context) : base(context) { }

		/// <summary>
		/// The Image's Source is never loaded here, so the ImageView stays empty, unlike
		/// Xamarin.Forms, which loads the source into it.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
				SetNativeControl(new ImageView(Context));
		}
	}

	public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
	{
		[Obsolete]
		public ListViewRenderer() { }
		public ListViewRenderer(Context context) : base(context) { }

		/// <summary>
		/// No adapter is set, so the list shows none of the ListView's items, unlike Xamarin.Forms,
		/// which binds them to rows through cell renderers.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
				SetNativeControl(new global::Android.Widget.ListView(Context));
		}
	}

	public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
	{
		[Obsolete]
		public SearchBarRenderer() { }
		public SearchBarRenderer(Context context) : base(context) { }

		/// <summary>
		/// Query is set only when the element changes; later Text changes and the SearchBar's
		/// search command are not mapped, unlike Xamarin.Forms.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
				SetNativeControl(new SearchView(Context));
			if (Control != null)
				Control.Query = e.NewElement?.Text ?? "";
		}
	}

	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
	{
		[Obsolete]
		public WebViewRenderer() { }
		public WebViewRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
			{
				SetNativeControl(new global::Android.Webkit.WebView(Context));
				Control.SetWebViewClient(new global::Android.Webkit.WebViewClient());
			}
			// Only a URL source is loaded, once per element; an HtmlWebViewSource and later Source
			// changes are ignored, unlike Xamarin.Forms.
			if (e.NewElement.Source is UrlWebViewSource url)
				Control.LoadUrl(url.Url);
		}
	}

	public class ActivityIndicatorRenderer : ViewRenderer<ActivityIndicator, global::Android.Widget.ProgressBar>
	{
		[Obsolete]
		public ActivityIndicatorRenderer() { }
		public ActivityIndicatorRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<ActivityIndicator> e)
		{
			base.OnElementChanged(e);
			// IsRunning and Color are not mapped, unlike Xamarin.Forms, which shows, hides and
			// tints the bar from them.
			if (e.NewElement != null && Control == null)
				SetNativeControl(new global::Android.Widget.ProgressBar(Context));
		}
	}

	/// <summary>
	/// Shows an OpenGLView in a GLSurfaceView. Display() asks for a frame, and while HasRenderLoop
	/// is on frames follow one another (16 ms apart); each frame calls the view's OnDisplay, on
	/// the main looper, with the view's bounds in pixels as the surface's size. What it draws goes
	/// to the GL stand-in, which draws nothing.
	/// </summary>
	public class OpenGLViewRenderer : ViewRenderer<OpenGLView, global::Android.Opengl.GLSurfaceView>
	{
		bool framePosted;

		[Obsolete]
		public OpenGLViewRenderer() { }
		public OpenGLViewRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<OpenGLView> e)
		{
			base.OnElementChanged(e);
			if (e.OldElement != null)
				((IOpenGlViewController)e.OldElement).DisplayRequested -= DisplayRequested;
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl(new global::Android.Opengl.GLSurfaceView(Context));
			((IOpenGlViewController)e.NewElement).DisplayRequested += DisplayRequested;
			if (e.NewElement.HasRenderLoop)
				RequestRender();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == OpenGLView.HasRenderLoopProperty.PropertyName && Element.HasRenderLoop)
				RequestRender();
		}

		void DisplayRequested(object sender, EventArgs e) => RequestRender();

		void RequestRender()
		{
			if (framePosted)
				return;
			framePosted = true;
			new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper).PostDelayed(Frame, 16);
		}

		void Frame()
		{
			framePosted = false;
			var element = Element;
			if (element == null)
				return;
			element.OnDisplay?.Invoke(new Rectangle(0, 0, Context.ToPixels(element.Width), Context.ToPixels(element.Height)));
			if (Element == element && element.HasRenderLoop)
				RequestRender();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Element != null)
				((IOpenGlViewController)Element).DisplayRequested -= DisplayRequested;
			base.Dispose(disposing);
		}
	}

	public class CellRenderer : IRegisterable
	{
		public AView GetCell(Cell item, AView convertView, AViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

		/// <summary>
		/// Always a new TextView showing only a TextCell's text; convertView is not reused, unlike
		/// Xamarin.Forms, which reuses it and renders every cell type.
		/// </summary>
		protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context)
		{
			var view = new TextView(context);
			if (item is TextCell text)
				view.Text = text.Text;
			return view;
		}
	}

	public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
	{
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color self)
		{
			if (self.IsDefault)
				return global::Android.Graphics.Color.Black;
			return new global::Android.Graphics.Color((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
		}
	}

	public static class ContextExtensions
	{
		static float Density(Context context) => (context?.Resources ?? global::Android.Content.Res.Resources.System).DisplayMetrics.Density;
		public static double ToPixels(this Context self, double dp) => Math.Round(dp * Density(self));
		public static double FromPixels(this Context self, double pixels) => pixels / Density(self);
	}

	public static class ViewExtensions
	{
		public static void RemoveFromParent(this AView view) => (view?.Parent as AViewGroup)?.RemoveView(view);
	}

	/// <summary>Drawables by name: the app's Resource.Drawable first, then the libraries'.</summary>
	public static class ResourceManager
	{
		public static int GetDrawableByName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return 0;
			name = System.IO.Path.GetFileNameWithoutExtension(name);
			var app = global::Android.App.Application.Context?.GetType().Assembly;
			foreach (var asm in new[] { app }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && !a.IsDynamic))
			{
				Type drawable;
				try { drawable = asm.GetType(asm.GetName().Name + ".Resource+Drawable"); }
				catch (Exception) { continue; }
				var field = drawable?.GetField(name, BindingFlags.Public | BindingFlags.Static);
				if (field != null)
					return (int)field.GetValue(null);
			}
			return 0;
		}

		public static global::Android.Graphics.Drawables.Drawable GetDrawable(this global::Android.Content.Res.Resources resource, FileImageSource source)
		{
			var id = GetDrawableByName(source?.File);
			return id == 0 ? null : global::Android.Support.V4.Content.ContextCompat.GetDrawable(Forms.Context, id);
		}
	}

	public static class FormattedStringExtensions
	{
		public static Java.Lang.ICharSequence ToAttributed(this FormattedString formattedString, Font defaultFont, Color defaultForegroundColor, TextView textView)
		{
			if (formattedString == null)
				return null;
			// Only the spans' text, joined; their fonts, colors and decorations are dropped,
			// unlike Xamarin.Forms, which builds a styled span string.
			return new Java.Lang.String(string.Concat(formattedString.Spans.Select(span => span.Text)));
		}
	}
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	/// <summary>Puts a toolbar inflated from FormsAppCompatActivity.ToolbarResource (else a plain one) into the page, titled with the current page's title.</summary>
	public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
	{
		global::Android.Support.V7.Widget.Toolbar toolbar;

		[Obsolete]
		public NavigationPageRenderer() { }
		public NavigationPageRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
		{
			base.OnElementChanged(e);
			// The toolbar's title is set once, from the first element; pushes and pops neither
			// retitle it nor show the pages, unlike Xamarin.Forms.
			if (e.NewElement == null || toolbar != null)
				return;
			toolbar = FormsAppCompatActivity.ToolbarResource != 0
				? (global::Android.Support.V7.Widget.Toolbar)global::Android.Views.LayoutInflater.From(Context).Inflate(FormsAppCompatActivity.ToolbarResource, null)
				: new global::Android.Support.V7.Widget.Toolbar(Context);
			toolbar.Title = e.NewElement.CurrentPage?.Title;
			AddView(toolbar);
		}
	}
}
