// Stand-in for Android.Views: a view tree that keeps ids, sizes, visibility, listeners and layout values, measures and lays out as Android does, and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = unchecked((int)0x80000000),
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Center = 17,
		Top = 48,
		Bottom = 80,
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3,
	}

	public enum FeedbackConstants
	{
		LongPress = 0,
		VirtualKey = 1,
	}

	[Flags]
	public enum FeedbackFlags
	{
		IgnoreViewSetting = 1,
		IgnoreGlobalSetting = 2,
	}

	public enum TextAlignment
	{
		Inherit = 0,
		Gravity = 1,
		TextStart = 2,
		TextEnd = 3,
		Center = 4,
		ViewStart = 5,
		ViewEnd = 6,
	}

	public enum DescendantFocusability
	{
		BeforeDescendants = 0x20000,
		AfterDescendants = 0x40000,
		BlockDescendants = 0x60000,
	}

	public interface IViewParent : IJavaObject
	{
	}

	public class ContextThemeWrapper : ContextWrapper
	{
	}

	public class View : Java.Lang.Object
	{
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		IOnClickListener onClickListener;
		IOnTouchListener onTouchListener;
		ViewStates visibility;
		int minWidth, minHeight;

		public View(Context context) { Context = context; }

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			// Only id, visibility, minHeight, background and clickable are read from the
			// attributes here; Android's View also applies padding, minWidth, focusability, alpha
			// and more.
			if (attrs == null)
				return;
			var id = attrs.GetAttributeValue(AndroidNamespace, "id");
			if (id != null)
				Id = ResourceTable.Id(id);
			switch (attrs.GetAttributeValue(AndroidNamespace, "visibility"))
			{
				case "invisible": visibility = ViewStates.Invisible; break;
				case "gone": visibility = ViewStates.Gone; break;
			}
			var minHeight = attrs.GetAttributeValue(AndroidNamespace, "minHeight");
			if (minHeight != null)
				this.minHeight = ResourceTable.Dimension(minHeight);
			var background = attrs.GetAttributeValue(AndroidNamespace, "background");
			if (background != null)
				Background = background.StartsWith("#") ? new ColorDrawable(Color.ParseColor(background)) : ResourceTable.Drawable(ResourceTable.Id(background));
			var clickable = attrs.GetAttributeValue(AndroidNamespace, "clickable");
			if (clickable != null)
				Clickable = clickable == "true";
		}

		/// <summary>
		/// The style arguments are ignored here, whereas Android takes default attribute values
		/// from that style.
		/// </summary>
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
		public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Android.App.Application.Context; }

		public Context Context { get; }
		public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.System;
		public int Id { get; set; } = -1;
		public object Tag { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public float Alpha { get; set; } = 1f;
		public bool Clickable { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public bool IsFocused { get; private set; }
		public bool HapticFeedbackEnabled { get; set; } = true;
		public bool HorizontalScrollBarEnabled { get; set; }
		public bool VerticalScrollBarEnabled { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public Drawable Background { get; set; }
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public IViewParent Parent { get; internal set; }
		public Animation Animation { get; private set; }
		public bool IsAttachedToWindow { get; private set; }
		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		protected int SuggestedMinimumWidth => minWidth;
		protected int SuggestedMinimumHeight => minHeight;

		public ViewStates Visibility
		{
			get => visibility;
			set
			{
				if (visibility == value)
					return;
				visibility = value;
				DispatchVisibilityChanged(this, value);
			}
		}

		internal virtual void DispatchVisibilityChanged(View changedView, ViewStates visibility) => OnVisibilityChanged(changedView, visibility);

		public View RootView
		{
			get
			{
				var view = this;
				while (view.Parent is View parent)
					view = parent;
				return view;
			}
		}

		public IBinder ApplicationWindowToken => IsAttachedToWindow ? (RootView as IBinder) : null;

		EventHandler click;
		public event EventHandler Click
		{
			add { click += value; Clickable = true; }
			remove { click -= value; }
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public View FindViewById(int id) => FindViewTraversal(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

		public static int ResolveSize(int size, int measureSpec)
		{
			var specSize = MeasureSpec.GetSize(measureSpec);
			switch (MeasureSpec.GetMode(measureSpec))
			{
				case MeasureSpecMode.AtMost: return Math.Min(size, specSize);
				case MeasureSpecMode.Exactly: return specSize;
				default: return size;
			}
		}

		public static int GetDefaultSize(int size, int measureSpec) => MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);

		public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
		public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : ResourceTable.Drawable(resid);

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		public void SetMinimumHeight(int minHeight) => this.minHeight = minHeight;
		public void SetMinimumWidth(int minWidth) => this.minWidth = minWidth;

		public void SetOnClickListener(IOnClickListener l)
		{
			onClickListener = l;
			Clickable = true;
		}

		public void SetOnTouchListener(IOnTouchListener l) => onTouchListener = l;
		public void SetWillNotDraw(bool willNotDraw) { }

		/// <summary>Calls the click listener and the Click handlers; true if there were any.</summary>
		public virtual bool PerformClick()
		{
			var handled = onClickListener != null || click != null;
			onClickListener?.OnClick(this);
			click?.Invoke(this, EventArgs.Empty);
			return handled;
		}

		/// <summary>
		/// Any view takes focus here, the call returns true, and no other view loses focus; Android
		/// refuses a view that is not focusable and moves focus away from the view that had it.
		/// </summary>
		public bool RequestFocus()
		{
			if (IsFocused)
				return true;
			IsFocused = true;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
			return true;
		}

		public void ClearFocus()
		{
			if (!IsFocused)
				return;
			IsFocused = false;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
		}

		/// <summary>
		/// Requesting a layout schedules nothing here, so sizes change only when code calls Measure
		/// and Layout itself.
		/// </summary>
		public virtual void RequestLayout() { }
		public void Invalidate() { }
		public void BringToFront() => (Parent as ViewGroup)?.BringChildToFront(this);

		/// <summary>
		/// Android's Measure caches by spec and throws if OnMeasure never calls
		/// SetMeasuredDimension; here OnMeasure runs on every call and nothing checks it.
		/// </summary>
		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public void Layout(int l, int t, int r, int b)
		{
			int oldWidth = Width, oldHeight = Height;
			var changed = l != Left || t != Top || r != Right || b != Bottom;
			Left = l;
			Top = t;
			Right = r;
			Bottom = b;
			if (oldWidth != Width || oldHeight != Height)
				OnSizeChanged(Width, Height, oldWidth, oldHeight);
			// OnLayout runs on every call here; Android skips it when the bounds are unchanged and
			// no layout was requested.
			OnLayout(changed, l, t, r, b);
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

		public float GetX() => Left + TranslationX;
		public float GetY() => Top + TranslationY;
		public void SetX(float x) => TranslationX = x - Left;
		public void SetY(float y) => TranslationY = y - Top;

		/// <summary>
		/// The hit rect ignores TranslationX and TranslationY here, while Android's includes the
		/// view's transform.
		/// </summary>
		public void GetHitRect(Rect outRect) => outRect.Set(Left, Top, Right, Bottom);

		public void GetLocationOnScreen(int[] outLocation)
		{
			float x = 0, y = 0;
			for (var view = this; view != null; view = view.Parent as View)
			{
				x += view.GetX();
				y += view.GetY();
			}
			outLocation[0] = (int)x;
			outLocation[1] = (int)y;
		}

		/// <summary>Animations draw nothing: a finite one ends after its duration.</summary>
		public void StartAnimation(Animation animation)
		{
			Animation = animation;
			animation.Start();
		}

		public void ClearAnimation() => Animation = null;

		public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

		public bool PerformHapticFeedback(FeedbackConstants feedbackConstant) => HapticFeedbackEnabled;
		public bool PerformHapticFeedback(FeedbackConstants feedbackConstant, FeedbackFlags flags) => HapticFeedbackEnabled || flags.HasFlag(FeedbackFlags.IgnoreViewSetting);

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (onTouchListener != null && onTouchListener.OnTouch(this, e))
				return true;
			return OnTouchEvent(e);
		}

		/// <summary>
		/// A clickable view that is disabled still clicks here, and an Up event alone is enough;
		/// Android consumes a disabled view's touches without clicking, and clicks only after a
		/// Down on the same view.
		/// </summary>
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!Clickable)
				return false;
			if (e.Action == MotionEventActions.Up)
				PerformClick();
			return true;
		}

		public virtual void Draw(Canvas canvas) => OnDraw(canvas);
		protected virtual void OnDraw(Canvas canvas) { }
		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
		protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }
		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }

		internal virtual void DispatchAttachedToWindow()
		{
			IsAttachedToWindow = true;
			OnAttachedToWindow();
		}

		internal virtual void DispatchDetachedFromWindow()
		{
			OnDetachedFromWindow();
			IsAttachedToWindow = false;
		}

		public static class MeasureSpec
		{
			const int ModeMask = 3 << 30;
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
			public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
		}

		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}

		public interface IOnTouchListener : IJavaObject
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; }
		}
	}

	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		public ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int ChildCount => children.Count;
		public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public int IndexOfChild(View child) => children.IndexOf(child);

		public void AddView(View child) => AddView(child, -1);

		public void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (child.LayoutParameters == null)
				child.LayoutParameters = GenerateDefaultLayoutParams();
			if (index < 0 || index > children.Count)
				children.Add(child);
			else
				children.Insert(index, child);
			child.Parent = this;
			OnViewAdded(child);
			if (IsAttachedToWindow)
				child.DispatchAttachedToWindow();
		}

		public void AddView(View child, LayoutParams @params)
		{
			child.LayoutParameters = @params;
			AddView(child, -1);
		}

		public void RemoveView(View view)
		{
			if (!children.Remove(view))
				return;
			if (view.IsAttachedToWindow)
				view.DispatchDetachedFromWindow();
			view.Parent = null;
			OnViewRemoved(view);
		}

		public void RemoveAllViews()
		{
			foreach (var child in children.ToArray())
				RemoveView(child);
		}

		public void BringChildToFront(View child)
		{
			if (children.Remove(child))
				children.Add(child);
		}

		/// <summary>
		/// Android's ViewGroup gives plain LayoutParams by default; this stub gives
		/// MarginLayoutParams.
		/// </summary>
		protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		/// <summary>The layout params of a child inflated from XML, from its layout_ attributes.</summary>
		internal virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(attrs);

		protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

		/// <summary>Lays every child over the whole of this view.</summary>
		protected void LayoutChildrenOverAll(int l, int t, int r, int b)
		{
			for (int i = 0; i < ChildCount; i++)
				GetChildAt(i).Layout(0, 0, r - l, b - t);
		}
		public virtual void OnViewAdded(View child) { }
		public virtual void OnViewRemoved(View child) { }
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

		/// <summary>
		/// Each event is hit-tested anew against the children's bounds, ignoring translation;
		/// Android sends the moves and the Up after a Down to the child that took the Down, even
		/// outside its bounds.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent e)
		{
			if (!OnInterceptTouchEvent(e))
			{
				for (int i = children.Count - 1; i >= 0; i--)
				{
					var child = children[i];
					if (child.Visibility != ViewStates.Visible || e.GetX() < child.Left || e.GetX() >= child.Right || e.GetY() < child.Top || e.GetY() >= child.Bottom)
						continue;
					var local = MotionEvent.Obtain(e);
					local.OffsetLocation(-child.Left, -child.Top);
					if (child.DispatchTouchEvent(local))
						return true;
				}
			}
			return base.DispatchTouchEvent(e);
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var child in children)
			{
				var found = child.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override void DispatchVisibilityChanged(View changedView, ViewStates visibility)
		{
			base.DispatchVisibilityChanged(changedView, visibility);
			foreach (var child in children.ToArray())
				child.DispatchVisibilityChanged(changedView, visibility);
		}

		internal override void DispatchAttachedToWindow()
		{
			base.DispatchAttachedToWindow();
			foreach (var child in children.ToArray())
				child.DispatchAttachedToWindow();
		}

		internal override void DispatchDetachedFromWindow()
		{
			foreach (var child in children.ToArray())
				child.DispatchDetachedFromWindow();
			base.DispatchDetachedFromWindow();
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			internal LayoutParams(IAttributeSet attrs)
			{
				Width = Size(attrs.GetAttributeValue(AndroidNamespace, "layout_width"));
				Height = Size(attrs.GetAttributeValue(AndroidNamespace, "layout_height"));
			}

			static int Size(string value)
			{
				switch (value)
				{
					// A missing size is taken as wrap_content here; Android throws when
					// layout_width or layout_height is absent.
					case null:
					case "wrap_content": return WrapContent;
					case "match_parent":
					case "fill_parent": return MatchParent;
					default: return ResourceTable.Dimension(value);
				}
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }

			internal MarginLayoutParams(IAttributeSet attrs) : base(attrs)
			{
				int Margin(string name)
				{
					// A specific margin wins over layout_margin here, the reverse of Android,
					// where layout_margin sets all four sides when present; start and end margins
					// are not read.
					var value = attrs.GetAttributeValue(AndroidNamespace, name) ?? attrs.GetAttributeValue(AndroidNamespace, "layout_margin");
					return value == null ? 0 : ResourceTable.Dimension(value);
				}
				SetMargins(Margin("layout_marginLeft"), Margin("layout_marginTop"), Margin("layout_marginRight"), Margin("layout_marginBottom"));
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float x, y;

		MotionEvent(MotionEventActions action, float x, float y)
		{
			Action = action;
			this.x = x;
			this.y = y;
		}

		public MotionEventActions Action { get; set; }
		public float GetX() => x;
		public float GetY() => y;

		public void OffsetLocation(float deltaX, float deltaY)
		{
			x += deltaX;
			y += deltaY;
		}

		public static MotionEvent Obtain(MotionEvent other) => new MotionEvent(other.Action, other.x, other.y);
		/// <summary>
		/// Down time, event time and meta state are dropped; only the action and the position are
		/// kept.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);
		public void Recycle() { }
	}

	public interface ISurfaceHolder : IJavaObject
	{
		void AddCallback(ISurfaceHolderCallback callback);
		Surface Surface { get; }
	}

	public interface ISurfaceHolderCallback : IJavaObject
	{
		void SurfaceCreated(ISurfaceHolder holder);
		void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
		void SurfaceDestroyed(ISurfaceHolder holder);
	}

	public class Surface : Java.Lang.Object
	{
	}

	/// <summary>A surface that nothing shows: its holder keeps the callbacks, and no surface is ever created.</summary>
	public class SurfaceView : View
	{
		public SurfaceView(Context context) : base(context) { }
		public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public SurfaceView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public ISurfaceHolder Holder { get; } = new SurfaceHolder();
		public void SetZOrderMediaOverlay(bool isMediaOverlay) { }

		class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();
			public void AddCallback(ISurfaceHolderCallback callback) => callbacks.Add(callback);
			public Surface Surface { get; } = new Surface();
		}
	}

	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	/// <summary>The device's screen: 720 x 1280 pixels at density 2, upright.</summary>
	public class Display : Java.Lang.Object
	{
		public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;

		internal static DisplayMetrics Metrics() => new DisplayMetrics { Density = 2f, ScaledDensity = 2f, DensityDpi = 320, WidthPixels = 720, HeightPixels = 1280 };

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			var m = Metrics();
			outMetrics.Density = m.Density;
			outMetrics.ScaledDensity = m.ScaledDensity;
			outMetrics.DensityDpi = m.DensityDpi;
			outMetrics.WidthPixels = m.WidthPixels;
			outMetrics.HeightPixels = m.HeightPixels;
		}

		public void GetSize(Point outSize)
		{
			var m = Metrics();
			outSize.Set(m.WidthPixels, m.HeightPixels);
		}
	}

	public class Window : Java.Lang.Object
	{
		readonly DecorViewLayout decor;

		internal Window(Context context)
		{
			decor = new DecorViewLayout(context);
			decor.DispatchAttachedToWindow();
		}

		public View DecorView => decor;

		internal void SetContentView(View view)
		{
			decor.RemoveAllViews();
			decor.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		class DecorViewLayout : ViewGroup, IBinder
		{
			public DecorViewLayout(Context context) : base(context) { }
			protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenOverAll(l, t, r, b);
		}
	}

	public class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View view;
		float? alpha;
		Java.Lang.IRunnable endAction;
		bool started;

		internal ViewPropertyAnimator(View view)
		{
			this.view = view;
			new Handler().Post(Start);
		}

		public ViewPropertyAnimator Alpha(float value) { alpha = value; return this; }
		public ViewPropertyAnimator SetDuration(long duration) { Duration = duration; return this; }
		public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { endAction = runnable; return this; }
		public long Duration { get; private set; }

		/// <summary>Nothing is drawn between: the end values are set and the end action runs after the duration.</summary>
		public void Start()
		{
			if (started)
				return;
			started = true;
			if (alpha.HasValue)
				view.Alpha = alpha.Value;
			if (endAction != null)
				new Handler().PostDelayed(endAction.Run, Duration);
		}
	}

	public class ViewConfiguration : Java.Lang.Object
	{
		readonly float density;
		ViewConfiguration(float density) { this.density = density; }
		public static ViewConfiguration Get(Context context) => new ViewConfiguration(context.Resources.DisplayMetrics.Density);
		public int ScaledTouchSlop => (int)(8 * density + 0.5f);
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;
		LayoutInflater(Context context) { this.context = context; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot) => ResourceTable.Inflate(context, resource, root, attachToRoot);
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		public const int Infinite = -1;

		public long Duration { get; set; }
		public bool FillAfter { get; set; }
		public int RepeatCount { get; set; }

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		internal void Start()
		{
			if (RepeatCount != Infinite)
				new Handler().PostDelayed(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this)), Duration * (RepeatCount + 1));
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
		{
			FromXDelta = fromXDelta;
			ToXDelta = toXDelta;
			FromYDelta = fromYDelta;
			ToYDelta = toYDelta;
		}

		public float FromXDelta { get; }
		public float ToXDelta { get; }
		public float FromYDelta { get; }
		public float ToYDelta { get; }
	}

	public class AnimationUtils : Java.Lang.Object
	{
		/// <summary>An animation from its XML: only its duration and repeat count are kept.</summary>
		public static Animation LoadAnimation(Context context, int id)
		{
			var root = ResourceTable.Xml(id);
			string Attr(string name) => (string)root.Attribute(System.Xml.Linq.XName.Get(name, View.AndroidNamespace));
			var repeat = Attr("repeatCount");
			return new Animation
			{
				Duration = long.TryParse(Attr("duration"), out var d) ? d : 0,
				RepeatCount = repeat == "infinite" ? Animation.Infinite : int.TryParse(repeat, out var r) ? r : 0,
			};
		}
	}
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2,
	}

	/// <summary>There is no keyboard: the calls keep only whether one would be shown.</summary>
	public sealed class InputMethodManager : Java.Lang.Object
	{
		public bool IsSoftInputShown { get; private set; }

		public bool ShowSoftInput(View view, ShowFlags flags) => IsSoftInputShown = true;

		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			var wasShown = IsSoftInputShown;
			IsSoftInputShown = false;
			return wasShown;
		}

		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsSoftInputShown = !IsSoftInputShown;
	}
}
