// Stand-in for the Android support libraries (V4 content and swipe-refresh widget, V7 app and widgets, design widgets) as the Android code calls them.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
		public static Drawable GetDrawable(Context context, int id) => ResourceTable.Drawable(id);
	}

	/// <summary>Gives content: URIs for files, which the content resolver opens as those files.</summary>
	public class FileProvider : Java.Lang.Object
	{
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			var path = file.AbsolutePath;
			return Android.Net.Uri.ForFile("content://" + authority + "/root" + new Uri(path).AbsolutePath, path);
		}
	}
}

namespace Android.Support.V4.Widget
{
	/// <summary>
	/// The pull-down-to-refresh container. Pull() is the device's finger pulling the content down:
	/// when enabled and not refreshing, the spinner shows and Refresh is raised, as at the end of
	/// Android's gesture.
	/// </summary>
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context) : base(context) { }
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool Refreshing { get; set; }
		public event EventHandler Refresh;

		public void Pull()
		{
			if (!Enabled || Refreshing)
				return;
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenOverAll(l, t, r, b);
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.App.Activity
	{
	}

	public class AlertDialog : Android.App.AlertDialog
	{
		protected AlertDialog(Context context) : base(context) { }

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder(Context context) { dialog = new AlertDialog(context); }
			/// <summary>
			/// The theme id is ignored here, while Android's builder styles the dialog with it.
			/// </summary>
			public Builder(Context context, int themeResId) : this(context) { }

			public Builder SetTitle(string title) { dialog.Title = title; return this; }
			public Builder SetMessage(string message) { dialog.Message = message; return this; }
			public Builder SetView(View view) { dialog.SetContentView(view); return this; }
			public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(DialogButtonType.Positive, text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(DialogButtonType.Negative, text, handler); return this; }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(DialogButtonType.Neutral, text, handler); return this; }
			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { dialog.SetItems(items, checkedItem, handler); return this; }

			/// <summary>
			/// Each call returns the one dialog this builder made in its constructor, while
			/// Android's Create builds a new dialog every time.
			/// </summary>
			public AlertDialog Create() => dialog;

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		View.IOnClickListener navigationListener;

		public Toolbar(Context context) : base(context) { }
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string Title { get; set; }

		public void SetNavigationOnClickListener(View.IOnClickListener listener) => navigationListener = listener;

		/// <summary>A tap on the navigation (back) button.</summary>
		public void PerformNavigationClick() => navigationListener?.OnClick(this);

		protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenOverAll(l, t, r, b);
	}

	public class CardView : FrameLayout
	{
		public CardView(Context context) : base(context) { }
		public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public float Radius { get; set; }
	}
}

namespace Android.Support.Design.Widget
{
	public class TextInputLayout : LinearLayout
	{
		public TextInputLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
		public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Vertical;
			Hint = attrs?.GetAttributeValue(AndroidNamespace, "hint");
		}

		public EditText EditText { get; private set; }
		public string Hint { get; set; }
		public bool HintAnimationEnabled { get; set; } = true;
		public bool ErrorEnabled { get; set; }

		string error;
		public string Error
		{
			get => error;
			set
			{
				error = value;
				if (value != null)
					ErrorEnabled = true;
			}
		}

		public override void OnViewAdded(View child)
		{
			base.OnViewAdded(child);
			if (child is EditText editText && EditText == null)
				EditText = editText;
		}
	}

	public class TextInputEditText : EditText
	{
		public TextInputEditText(Context context) : base(context) { }
		public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}
