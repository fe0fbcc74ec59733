/*
 * Attached properties that fill a layout with one view per item: ItemTemplate builds each view
 * and ItemsSource gives the items, which become the views' binding contexts.
 */
using System.Collections;
using Xamarin.Forms;

namespace Common.Extensions
{
	public static class SourceProvider
	{
		/// <summary>
		/// Both attached properties call OnItemsChanged, so the views are rebuilt whichever of them
		/// is set, and in either order.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(SourceProvider), null, propertyChanged: OnItemsChanged);

		public static readonly BindableProperty ItemTemplateProperty =
			BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(SourceProvider), null, propertyChanged: OnItemsChanged);

		public static IEnumerable GetItemsSource(BindableObject view) => (IEnumerable)view.GetValue(ItemsSourceProperty);
		public static void SetItemsSource(this BindableObject view, IEnumerable value) => view.SetValue(ItemsSourceProperty, value);

		public static DataTemplate GetItemTemplate(BindableObject view) => (DataTemplate)view.GetValue(ItemTemplateProperty);
		public static void SetItemTemplate(BindableObject view, DataTemplate value) => view.SetValue(ItemTemplateProperty, value);

		/// <summary>
		/// Rebuilds the layout from scratch on every change. The children are cleared first, so
		/// setting either property to null leaves the layout empty. The bindable must be a
		/// Layout&lt;View&gt;, or the cast throws.
		/// </summary>
		static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var layout = (Layout<View>)bindable;
			var template = GetItemTemplate(layout);
			var items = GetItemsSource(layout);

			layout.Children.Clear();
			if (template == null || items == null)
				return;

			foreach (var item in items)
			{
				// Each item gets a fresh view from the template, with the item as its binding
				// context; the template's content must be a View.
				var view = (View)template.CreateContent();
				view.BindingContext = item;
				layout.Children.Add(view);
			}
		}
	}
}
