/*
 * Adds attached properties for toolbar items and pages, with static accessors, and a factory for a
 * localized Close or Cancel toolbar item already marked as a left bar button.
 */
using Xamarin.Forms;
using Common.Utilities;

namespace Common.Extensions
{
	public static class ToolbarExtensions
	{
		/// <summary>
		/// This is a separate attached property on ToolbarItem, distinct from the item's own
		/// enabled state. It defaults to true, so items count as enabled until it is set false.
		/// </summary>
		public static BindableProperty IsEnabledProperty =
			BindableProperty.CreateAttached ("IsEnabled", typeof(bool), typeof(ToolbarItem), true, BindingMode.OneWay);

		public static BindableProperty BottomBarOrientationiOSProperty =
			BindableProperty.CreateAttached ("BottomBarOrientationiOS", typeof(BottombarOrientation), typeof(Page), BottombarOrientation.RightToLeft, BindingMode.OneWay);

		public static BindableProperty IsLeftBarButtonProperty =
			BindableProperty.CreateAttached ("IsLeftBarButton", typeof(bool), typeof(ToolbarItem), false, BindingMode.OneWay);

		public static bool GetIsEnabled (BindableObject view)
		{
			return (bool)view.GetValue (IsEnabledProperty);
		}

		public static void SetIsEnabled (BindableObject view, bool value)
		{
			view.SetValue (IsEnabledProperty, value);
		}

		public static BottombarOrientation GetBottomBarOrientationiOS (BindableObject view)
		{
			return (BottombarOrientation)view.GetValue (BottomBarOrientationiOSProperty);
		}

		public static void SetBottomBarOrientationiOS (BindableObject view, BottombarOrientation value)
		{
			view.SetValue (BottomBarOrientationiOSProperty, value);
		}

		public static bool GetIsLeftBarButton (BindableObject view)
		{
			return (bool)view.GetValue (IsLeftBarButtonProperty);
		}

		/// <summary>
		/// Because value defaults to true, item.SetIsLeftBarButton() alone marks an item as a left
		/// bar button.
		/// </summary>
		public static void SetIsLeftBarButton (this BindableObject view, bool value = true)
		{
			view.SetValue (IsLeftBarButtonProperty, value);
		}

		/// <summary>
		/// Text is localized through L.T: "Cancel" when isCancel is true, otherwise "Close". Order
		/// is Primary and the left-bar flag is already set, so the command is the only behaviour
		/// the caller supplies.
		/// </summary>
		public static ToolbarItem CreateCloseButton (System.Windows.Input.ICommand command, bool isCancel = false)
		{
			var toolbarItem = new ToolbarItem () {
				Text = isCancel ? L.T("Cancel") : L.T("Close"),
				Order = ToolbarItemOrder.Primary,
				Command = command,
			};
			SetIsLeftBarButton (toolbarItem, true);
			return toolbarItem;
		}
	}
}
