/*
 * Tabbed page whose platform tab bar follows it: CurrentPageSet and PagesReset tell the bar to
 * select or rebuild its tabs, and TabBadgeUpdated gives the index of a tab whose badge count
 * (ContentPageExtensions.BadgeCount) changed. ShouldSelectTab lets a subclass refuse a tab.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Common.Extensions;
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedTabbedPage : TabbedPage
	{
		public event EventHandler CurrentPageSet;
		public event EventHandler PagesReset;
		public event EventHandler<int> TabBadgeUpdated;

		public static readonly BindableProperty SelectedItemColorProperty = BindableProperty.Create(nameof(SelectedItemColor), typeof(Color), typeof(ExtendedTabbedPage), Color.Default);
		public Color SelectedItemColor
		{
			get { return (Color)GetValue(SelectedItemColorProperty); }
			set { SetValue(SelectedItemColorProperty, value); }
		}

		public virtual bool ShouldSelectTab(int index)
		{
			return true;
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();
			CurrentPageSet?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnPagesChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnPagesChanged(e);
			PagesReset?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnChildAdded(Element child)
		{
			base.OnChildAdded(child);
			child.PropertyChanged += Child_PropertyChanged;
		}

		protected override void OnChildRemoved(Element child, int oldLogicalIndex)
		{
			base.OnChildRemoved(child, oldLogicalIndex);
			child.PropertyChanged -= Child_PropertyChanged;
		}

		void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == ContentPageExtensions.BadgeCountProperty.PropertyName)
				TabBadgeUpdated?.Invoke(this, Children.IndexOf((Page)sender));
		}
	}
}
