// Stand-in for Android.Widget, Android.Text and Android.Webkit: widgets that keep their text, checks, values, items and images, raise their events when changed, and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs?.GetAttributeValue(AndroidNamespace, "orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
		public LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Orientation Orientation { get; set; }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		/// <summary>Children are stacked one after another in the orientation, each at its measured size.</summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// Unlike Android's LinearLayout, this stub ignores layout weight, gravity, margins and
			// padding. It places each visible child at its measured size from offset 0, and each
			// child fills the full cross-axis size.
			int offset = 0;
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				if (Orientation == Orientation.Vertical)
				{
					child.Layout(0, offset, r - l, offset + child.MeasuredHeight);
					offset += child.MeasuredHeight;
				}
				else
				{
					child.Layout(offset, 0, offset + child.MeasuredWidth, b - t);
					offset += child.MeasuredWidth;
				}
			}
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public float Weight { get; set; }
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		public RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>
		/// The LayoutParams here hold no positioning rules, so children cannot be placed relative
		/// to one another or to the parent as in Android's RelativeLayout.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenOverAll(l, t, r, b);

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		public FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenOverAll(l, t, r, b);

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public GravityFlags Gravity { get; set; }
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TextView : View
	{
		string text = "";
		Drawable[] compoundDrawables = new Drawable[4];

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var text = attrs?.GetAttributeValue(AndroidNamespace, "text");
			if (text != null)
				this.text = ResourceTable.Text(text);
			var hint = attrs?.GetAttributeValue(AndroidNamespace, "hint");
			if (hint != null)
				Hint = ResourceTable.Text(hint);
		}
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		public string Text
		{
			get => text;
			set => SetText(value, BufferType.Normal);
		}

		public Java.Lang.ICharSequence TextFormatted
		{
			get => new Java.Lang.String(text);
			set => SetText(value, BufferType.Normal);
		}

		public string Hint { get; set; }
		public Color CurrentTextColor { get; private set; } = Color.Black;
		float textSize = 14 * 2f;

		/// <summary>Read in pixels, set in scaled pixels (sp), as on Android.</summary>
		public float TextSize
		{
			get => textSize;
			set => textSize = value * Resources.DisplayMetrics.ScaledDensity;
		}
		public Typeface Typeface { get; set; } = Typeface.Default;
		public GravityFlags Gravity { get; set; }
		public InputTypes InputType { get; set; } = InputTypes.ClassText;
		public int MaxLines { get; private set; } = int.MaxValue;
		public int MinLines { get; private set; }
		public int SelectionStart { get; protected set; }

		public void SetText(string text, BufferType type)
		{
			var before = this.text;
			this.text = text ?? "";
			// Setting the same text again raises no events here, whereas Android notifies its text
			// watchers on every setText call.
			if (before == this.text)
				return;
			TextChanged?.Invoke(this, new TextChangedEventArgs(this.text, 0, before.Length, this.text.Length));
			AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(this.text));
		}

		public void SetText(Java.Lang.ICharSequence text, BufferType type) => SetText(text?.ToString(), type);

		public void SetTextColor(Color color) => CurrentTextColor = color;
		public void SetTextSize(ComplexUnitType unit, float size) => textSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);

		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

		public void SetSingleLine(bool singleLine) { if (singleLine) SetMaxLines(1); }
		public void SetMinLines(int minLines) => MinLines = minLines;
		public void SetMaxLines(int maxLines) => MaxLines = maxLines;
		/// <summary>
		/// These setters keep nothing. Input filters are never applied, so text reaches the view
		/// unfiltered, unlike on Android.
		/// </summary>
		public void SetHorizontallyScrolling(bool whether) { }
		public void SetTextIsSelectable(bool selectable) { }
		public void SetSelectAllOnFocus(bool selectAllOnFocus) { }
		public void SetFilters(IInputFilter[] filters) { }
		public void SetShadowLayer(float radius, float dx, float dy, Color color) { }

		public Drawable[] GetCompoundDrawables() => compoundDrawables.ToArray();
		public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => compoundDrawables = new[] { left, top, right, bottom };

		/// <summary>Text is measured as if each character took 0.55 of the text size.</summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// Android measures with the typeface's font metrics and wraps long lines. Here the
			// width comes from the longest line's character count and the height from the line
			// count, with no wrapping.
			var lines = text.Split('\n');
			var width = (int)Math.Ceiling(lines.Max(line => line.Length) * TextSize * 0.55f) + PaddingLeft + PaddingRight;
			var height = (int)Math.Ceiling(Math.Max(lines.Length, MinLines) * TextSize * 1.2f) + PaddingTop + PaddingBottom;
			SetMeasuredDimension(ResolveSize(width, widthMeasureSpec), ResolveSize(height, heightMeasureSpec));
		}

		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2,
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { Focusable = true; }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
		public EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public void SetSelection(int index)
		{
			if (index < 0 || index > Text.Length)
				throw new Java.Lang.IndexOutOfBoundsException($"setSelection({index}) out of bounds");
			SelectionStart = index;
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
		public Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;

		protected CompoundButton(Context context) : base(context) { }
		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			isChecked = attrs?.GetAttributeValue(AndroidNamespace, "checked") == "true";
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				(Parent as RadioGroup)?.ChildChecked(this, value);
			}
		}

		public Drawable ButtonDrawable { get; private set; }
		public void SetButtonDrawable(int resId) => ButtonDrawable = resId == 0 ? null : ResourceTable.Drawable(resId);

		public virtual void Toggle() => Checked = !Checked;

		/// <summary>A click toggles the button, then calls the click handlers.</summary>
		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>A radio button is only checked by a tap, never unchecked.</summary>
		public override void Toggle()
		{
			if (!Checked)
				base.Toggle();
		}
	}

	public class RadioGroup : LinearLayout
	{
		static int nextId = 0x00FF0000;

		public RadioGroup(Context context) : base(context) { }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int CheckedRadioButtonId { get; private set; } = -1;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public override void OnViewAdded(View child)
		{
			base.OnViewAdded(child);
			if (child is RadioButton button)
			{
				if (button.Id == -1)
					button.Id = nextId++;
				if (button.Checked)
					ChildChecked(button, true);
			}
		}

		internal void ChildChecked(CompoundButton button, bool isChecked)
		{
			if (isChecked)
			{
				var previous = CheckedRadioButtonId;
				CheckedRadioButtonId = button.Id;
				if (previous != -1 && previous != button.Id && FindViewById(previous) is CompoundButton old)
					old.Checked = false;
				if (previous != button.Id)
					CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
			}
			else if (CheckedRadioButtonId == button.Id)
			{
				CheckedRadioButtonId = -1;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(-1));
			}
		}

		public void ClearCheck()
		{
			if (CheckedRadioButtonId != -1 && FindViewById(CheckedRadioButtonId) is CompoundButton button)
				button.Checked = false;
		}

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float initWeight) : base(width, height, initWeight) { }
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
			public int CheckedId { get; }
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var src = attrs?.GetAttributeValue(AndroidNamespace, "src");
			if (src != null)
				SetImageResource(ResourceTable.Id(src));
		}
		public ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Drawable Drawable { get; private set; }
		public ColorFilter ColorFilter { get; private set; }
		public ScaleType ImageScaleType { get; private set; } = ScaleType.FitCenter;
		public bool AdjustViewBounds { get; private set; }

		/// <summary>An id that names no drawable leaves no image, as on Android.</summary>
		public void SetImageResource(int resId)
		{
			try { Drawable = resId == 0 ? null : ResourceTable.Drawable(resId); }
			catch (Android.Content.Res.Resources.NotFoundException) { Drawable = null; }
		}
		public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);
		public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
		public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
		public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);
		public void ClearColorFilter() => ColorFilter = null;
		public void SetScaleType(ScaleType scaleType) => ImageScaleType = scaleType;
		public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;

		public sealed class ScaleType : Java.Lang.Object
		{
			readonly string name;
			ScaleType(string name) { this.name = name; }
			public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
			public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
			public override string ToString() => name;
		}
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Drawable IndeterminateDrawable { get; set; } = new ColorDrawable(Color.Gray);
	}

	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context) : base(context) { }

		public long MinDate { get; set; } = long.MinValue;
		public long MaxDate { get; set; } = long.MaxValue;
		public int Year => DateTime.Year;
		public int Month => DateTime.Month - 1;
		public int DayOfMonth => DateTime.Day;
		/// <summary>
		/// An unset DatePicker here holds DateTime's default (year 1), while Android's starts at
		/// the current date. UpdateDate also stores the date without clamping it to MinDate or
		/// MaxDate, which Android does.
		/// </summary>
		internal DateTime DateTime { get; private set; }

		public void UpdateDate(int year, int month, int dayOfMonth) => DateTime = new DateTime(year, month + 1, dayOfMonth);
	}

	public class NumberPicker : LinearLayout
	{
		readonly EditText mInputText;
		IFormatter formatter;
		int value;

		public NumberPicker(Context context) : this(context, null) { }

		public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			mInputText = new EditText(context);
			AddView(mInputText);
		}

		public int MinValue { get; set; }
		public int MaxValue { get; set; }
		public bool WrapSelectorWheel { get; set; } = true;

		public event EventHandler<ValueChangeEventArgs> ValueChanged;

		public int Value
		{
			get => value;
			set
			{
				var old = this.value;
				// This always clamps, even when WrapSelectorWheel is true. It also raises
				// ValueChanged on programmatic sets, whereas Android's setValue does not call the
				// value-change listener.
				this.value = Math.Max(MinValue, Math.Min(MaxValue, value));
				mInputText.Text = formatter?.Format(this.value) ?? this.value.ToString();
				if (old != this.value)
					ValueChanged?.Invoke(this, new ValueChangeEventArgs(old, this.value));
			}
		}

		public void SetFormatter(IFormatter formatter)
		{
			this.formatter = formatter;
			mInputText.Text = formatter?.Format(value) ?? value.ToString();
		}

		public interface IFormatter : IJavaObject
		{
			string Format(int value);
		}

		public class ValueChangeEventArgs : EventArgs
		{
			public ValueChangeEventArgs(int oldVal, int newVal)
			{
				OldVal = oldVal;
				NewVal = newVal;
			}

			public int OldVal { get; }
			public int NewVal { get; }
		}
	}

	public interface IListAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
	}

	public class ArrayAdapter : Java.Lang.Object, IListAdapter
	{
		readonly string[] items;
		public ArrayAdapter(string[] items) { this.items = items; }
		public int Count => items.Length;
		public Java.Lang.Object GetItem(int position) => new Java.Lang.String(items[position]);
	}

	public class ListView : ViewGroup
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public IListAdapter Adapter { get; set; }
		public int CheckedItemPosition { get; private set; } = -1;
		public int SelectedItemPosition { get; private set; } = -1;
		public int Selector { get; private set; }
		public bool DrawSelectorOnTop { get; private set; }

		public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

		public void SetItemChecked(int position, bool value)
		{
			if (value)
				CheckedItemPosition = position;
			else if (CheckedItemPosition == position)
				CheckedItemPosition = -1;
		}

		public void SetSelection(int position) => SelectedItemPosition = position;
		public void SetSelector(int resID) => Selector = resID;
		public void SetDrawSelectorOnTop(bool onTop) => DrawSelectorOnTop = onTop;

		public bool PerformItemClick(View view, int position, long id)
		{
			ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(this, view, position, id));
			return ItemClick != null;
		}

		/// <summary>
		/// Rows are never built from Adapter, so the list has no child views, and item clicks
		/// happen only through PerformItemClick.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
	}

	public static class AdapterView
	{
		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(ViewGroup parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public ViewGroup Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	public class SearchView : LinearLayout
	{
		public SearchView(Context context) : base(context) { }
		public string Query { get; set; } = "";
	}

	/// <summary>A toast: Show hands its text to those listening on Shown (the device).</summary>
	public class Toast : Java.Lang.Object
	{
		public static event Action<string> Shown;

		Toast(string text) { Text = text; }

		public string Text { get; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
		public void Show() => Shown?.Invoke(Text);
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		NumberFlagSigned = 0x1000,
		NumberFlagDecimal = 0x2000,
		TextFlagCapSentences = 0x4000,
		TextFlagMultiLine = 0x20000,
		TextVariationUri = 0x10,
		TextVariationEmailAddress = 0x20,
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public string Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(string editable) { Editable = editable; }
		public string Editable { get; }
	}

	public interface IInputFilter : IJavaObject
	{
	}

	public abstract class Layout : Java.Lang.Object
	{
		public sealed class Alignment : Java.Lang.Object
		{
			Alignment() { }
			public static Alignment AlignNormal { get; } = new Alignment();
			public static Alignment AlignCenter { get; } = new Alignment();
		}
	}

	/// <summary>Text laid out in lines at a width; drawing it draws nothing.</summary>
	public class StaticLayout : Layout
	{
		public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
		{
			// The line count is estimated from character counts, and lines break at fixed
			// character positions, not at word boundaries as in Android's StaticLayout.
			var perLine = Math.Max(1, (int)(width / (paint.TextSize * 0.55f)));
			LineCount = (source ?? "").Split('\n').Sum(line => Math.Max(1, (line.Length + perLine - 1) / perLine));
			Width = width;
			Height = (int)Math.Ceiling(LineCount * paint.TextSize * 1.2f * spacingmult + spacingadd * (LineCount - 1));
		}

		public int Width { get; }
		public int Height { get; }
		public int LineCount { get; }

		public void Draw(Canvas canvas) { }
	}

	public class TextPaint : Paint
	{
	}

	public abstract class ClipboardManager : Java.Lang.Object
	{
		public string Text { get; set; }
	}
}

namespace Android.Webkit
{
	public interface IValueCallback : IJavaObject
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	public abstract class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool AllowUniversalAccessFromFileURLs { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool DisplayZoomControls { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	/// <summary>
	/// A web view with no browser engine: a loaded page finishes at once and every script
	/// evaluates to JSON null.
	/// </summary>
	public class WebView : Android.Widget.FrameLayout
	{
		WebViewClient client;

		public WebView(Context context) : base(context) { }

		public WebSettings Settings { get; } = new Defaults();
		public string Url { get; private set; }

		public void SetWebViewClient(WebViewClient client) => this.client = client;

		public void LoadUrl(string url)
		{
			Url = url;
			new Handler().Post(() => client?.OnPageFinished(this, url));
		}

		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			new Handler().Post(() => resultCallback?.OnReceiveValue(new Java.Lang.String("null")));
		}

		class Defaults : WebSettings
		{
		}
	}

	public abstract class CookieManager : Java.Lang.Object
	{
		public static CookieManager Instance { get; } = new Store();

		readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

		/// <summary>
		/// Unlike Android's CookieManager, a cookie is appended even when one of the same name
		/// exists, instead of replacing it. Path, domain and expiry attributes are also ignored,
		/// and cookies are keyed only by host.
		/// </summary>
		public void SetCookie(string url, string value)
		{
			lock (cookies)
				cookies[new Uri(url).Host] = cookies.TryGetValue(new Uri(url).Host, out var old) ? old + "; " + value : value;
		}

		public string GetCookie(string url)
		{
			lock (cookies)
				return cookies.TryGetValue(new Uri(url).Host, out var value) ? value : null;
		}

		class Store : CookieManager
		{
		}
	}

	public class MimeTypeMap : Java.Lang.Object
	{
		/// <summary>
		/// Only these extensions map to a type, and any other extension gives null, whereas
		/// Android's MimeTypeMap knows many more.
		/// </summary>
		static readonly Dictionary<string, string> types = new Dictionary<string, string>
		{
			["jpg"] = "image/jpeg",
			["jpeg"] = "image/jpeg",
			["png"] = "image/png",
			["gif"] = "image/gif",
			["pdf"] = "application/pdf",
			["txt"] = "text/plain",
			["html"] = "text/html",
			["xml"] = "text/xml",
			["csv"] = "text/csv",
			["zip"] = "application/zip",
			["doc"] = "application/msword",
			["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
			["xls"] = "application/vnd.ms-excel",
			["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
		};

		public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

		public static string GetFileExtensionFromUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return "";
			var end = url.IndexOfAny(new[] { '#', '?' });
			if (end >= 0)
				url = url.Substring(0, end);
			var name = url.Substring(url.LastIndexOf('/') + 1);
			var dot = name.LastIndexOf('.');
			return dot < 0 ? "" : name.Substring(dot + 1);
		}

		public string GetMimeTypeFromExtension(string extension) => extension != null && types.TryGetValue(extension, out var type) ? type : null;
	}
}
