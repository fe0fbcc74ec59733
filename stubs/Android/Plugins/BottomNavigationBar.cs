// Stand-in for the BottomNavigationBar library (Android): a bar of tabs, each a clickable view with its icon and a title view, that selects tabs, keeps badges and tells its listener.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using BottomNavigationBar.Listeners;

namespace BottomNavigationBar.Listeners
{
	public interface IOnTabClickListener : Android.Runtime.IJavaObject
	{
		void OnTabSelected(int position);
		void OnTabReSelected(int position);
	}
}

namespace BottomNavigationBar
{
	public class BottomBarTab : Java.Lang.Object
	{
		public BottomBarTab(Drawable icon, string title)
		{
			Icon = icon;
			Title = title;
		}

		public Drawable Icon { get; }
		public string Title { get; }
	}

	public class BottomBarBadge : TextView
	{
		internal BottomBarBadge(Context context) : base(context) { }

		public bool AutoHideWhenSelection { get; set; }
		public bool AutoShowAfterUnSelection { get; set; }
		public bool IsVisible => Visibility == ViewStates.Visible;

		/// <summary>
		/// The animate argument is ignored here and visibility just flips; in the library the badge
		/// scales in and out when asked to animate.
		/// </summary>
		public void Show(bool animate) => Visibility = ViewStates.Visible;
		public void Hide(bool animate) => Visibility = ViewStates.Gone;
	}

	public class BottomBar : RelativeLayout
	{
		readonly LinearLayout itemContainer;
		readonly Dictionary<int, BottomBarBadge> badges = new Dictionary<int, BottomBarBadge>();
		IOnTabClickListener listener;
		int defaultTabPosition;

		public BottomBar(Context context) : base(context)
		{
			itemContainer = new LinearLayout(context) { Orientation = Android.Widget.Orientation.Horizontal };
			AddView(itemContainer);
		}

		public ViewGroup ItemContainer => itemContainer;
		public int CurrentTabPosition { get; private set; } = -1;
		public Color ActiveTabColor { get; private set; }
		public Color FixedInactiveIconColor { get; private set; }

		public void SetOnTabClickListener(IOnTabClickListener listener) => this.listener = listener;
		/// <summary>
		/// These three are empty here; in the library they turn off the tablet side layout and
		/// drawing behind the navigation bar, and force fixed mode.
		/// </summary>
		public void NoTabletGoodness() { }
		public void NoNavBarGoodness() { }
		public void UseFixedMode() { }
		public void SetFixedInactiveIconColor(Color color) => FixedInactiveIconColor = color;
		public void SetActiveTabColor(Color color) => ActiveTabColor = color;

		/// <summary>One tab view per item: its icon, and its title in the view with id bb_bottom_bar_title.</summary>
		public void SetItems(BottomBarTab[] items)
		{
			itemContainer.RemoveAllViews();
			badges.Clear();
			var titleId = Context.Resources.GetIdentifier("bb_bottom_bar_title", "id", Context.PackageName);
			for (int i = 0; i < items.Length; i++)
			{
				var position = i;
				var tab = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
				var icon = new ImageView(Context);
				icon.SetImageDrawable(items[i].Icon);
				tab.AddView(icon);
				tab.AddView(new TextView(Context) { Id = titleId, Text = items[i].Title });
				tab.Click += (s, e) => SelectTabAtPosition(position, true);
				itemContainer.AddView(tab);
			}
			CurrentTabPosition = -1;
			if (items.Length > 0)
				SelectTabAtPosition(defaultTabPosition < items.Length ? defaultTabPosition : 0, false);
		}

		public void SetDefaultTabPosition(int defaultTabPosition)
		{
			this.defaultTabPosition = defaultTabPosition;
			if (defaultTabPosition >= 0 && defaultTabPosition < itemContainer.ChildCount)
				CurrentTabPosition = defaultTabPosition;
		}

		public void SelectTabAtPosition(int position, bool animate)
		{
			if (position < 0 || position >= itemContainer.ChildCount)
				return;
			if (position == CurrentTabPosition)
			{
				listener?.OnTabReSelected(position);
				return;
			}
			if (CurrentTabPosition >= 0 && badges.TryGetValue(CurrentTabPosition, out var left) && left.AutoShowAfterUnSelection)
				left.Show(true);
			CurrentTabPosition = position;
			if (badges.TryGetValue(position, out var badge) && badge.AutoHideWhenSelection)
				badge.Hide(true);
			listener?.OnTabSelected(position);
		}

		public BottomBarBadge MakeBadgeForTabAt(int tabPosition, string backgroundColor, int initialCount)
		{
			var badge = new BottomBarBadge(Context) { Text = initialCount.ToString() };
			badge.SetBackgroundColor(Color.ParseColor(backgroundColor));
			((ViewGroup)itemContainer.GetChildAt(tabPosition)).AddView(badge);
			badges[tabPosition] = badge;
			return badge;
		}
	}
}
