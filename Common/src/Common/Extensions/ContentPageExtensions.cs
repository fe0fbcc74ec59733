/*
 * Declares Xamarin.Forms attached properties that a page can carry as extra settings, each paired
 * with static Get and Set accessors used from XAML and code. A value is stored on whichever
 * BindableObject it is set on, and the default given to CreateAttached applies until then. XAML
 * finds an attached property through static GetX/SetX methods whose X matches the registered name,
 * so renaming one side alone breaks markup that uses it.
 */
using Xamarin.Forms;
using System.Windows.Input;

namespace Common.Extensions
{
	public static class ContentPageExtensions
	{
		/// <summary>
		/// Defaults to true, so swipe-back stays on unless a page turns it off.
		/// </summary>
		public static BindableProperty IOSSwipeBackEnabledProperty =
			BindableProperty.CreateAttached ("IOSSwipeBackEnabled", typeof(bool), typeof(Page), true, BindingMode.OneWay);

		/// <summary>
		/// The badge is stored as a string, not a number, and is null by default.
		/// </summary>
		public static BindableProperty BadgeCountProperty =
			BindableProperty.CreateAttached ("BadgeCount", typeof(string), typeof(Page), null, BindingMode.OneWay);

		public static BindableProperty ToolbarTitleCommandProperty =
			BindableProperty.CreateAttached ("ToolbarTitleCommand", typeof(ICommand), typeof(Page), null, BindingMode.OneWay);

		public static BindableProperty AnalyticsViewNameProperty =
			BindableProperty.CreateAttached ("AnalyticsViewName", typeof(string), typeof(Page), null, BindingMode.OneWay);

		public static BindableProperty StatusBarStyleiOSProperty =
			BindableProperty.CreateAttached ("StatusBarStyleiOS", typeof(StatusBarStyleiOSEnum), typeof(Page), StatusBarStyleiOSEnum.Light, BindingMode.OneWay);

		public enum StatusBarStyleiOSEnum
		{
			Light,
			Dark
		}

		/// <summary>
		/// These getter casts cannot fail on unset properties, because each default matches the
		/// declared type.
		/// </summary>
		public static bool GetIOSSwipeBackEnabled (BindableObject view)
		{
			return (bool)view.GetValue (IOSSwipeBackEnabledProperty);
		}

		public static void SetIOSSwipeBackEnabled (BindableObject view, bool value)
		{
			view.SetValue (IOSSwipeBackEnabledProperty, value);
		}

		/// <summary>
		/// Some getters are extension methods while their setters are not, so a call reads as
		/// page.GetBadgeCount() but ContentPageExtensions.SetBadgeCount(page, value).
		/// </summary>
		public static string GetBadgeCount (this BindableObject view)
		{
			return (string)view.GetValue (BadgeCountProperty);
		}

		public static void SetBadgeCount (BindableObject view, string value)
		{
			view.SetValue (BadgeCountProperty, value);
		}

		public static ICommand GetToolbarTitleCommand (this BindableObject view)
		{
			return (ICommand)view.GetValue (ToolbarTitleCommandProperty);
		}

		public static void SetToolbarTitleCommand (BindableObject view, ICommand value)
		{
			view.SetValue (ToolbarTitleCommandProperty, value);
		}

		/// <summary>
		/// Returns true once any non-null command has been set; the default is null.
		/// </summary>
		public static bool HasToolbarTitleCommand (this BindableObject view)
		{
			return GetToolbarTitleCommand (view) != null;
		}

		public static string GetAnalyticsViewName (this BindableObject view)
		{
			return (string)view.GetValue (AnalyticsViewNameProperty);
		}

		public static void SetAnalyticsViewName (BindableObject view, string customViewName)
		{
			view.SetValue (AnalyticsViewNameProperty, customViewName);
		}

		public static StatusBarStyleiOSEnum GetStatusBarStyleiOS (BindableObject view)
		{
			return (StatusBarStyleiOSEnum)view.GetValue (StatusBarStyleiOSProperty);
		}

		public static void SetStatusBarStyleiOS (BindableObject view, StatusBarStyleiOSEnum value)
		{
			view.SetValue (StatusBarStyleiOSProperty, value);
		}
	}
}
