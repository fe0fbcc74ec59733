/*
 * Lets a CustomListView ask the native Android list to jump to a row. The renderer subscribes to
 * the element's ScrollToRowEvent and moves the native selection when it fires.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Common.Controls;

namespace Common.Droid.CustomRenderers
{
	public class CustomListViewRenderer : ListViewRenderer
	{
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // The cast assumes every element given to this renderer is a CustomListView.
            if (e.OldElement != null)
            {
                // Unsubscribe
                (e.OldElement as CustomListView).ScrollToRowEvent -= OnScrollToRowEvent;
            }

            if (e.NewElement != null)
            {
                // Subscribe
                (e.NewElement as CustomListView).ScrollToRowEvent += OnScrollToRowEvent;
            }
        }

        void OnScrollToRowEvent(object sender, int itemIndex)
        {
            if (Control == null)
                return;

            Android.Widget.ListView view = Control;

            // The index is shifted by one and capped at the adapter's count. For example, in a
            // 10-item adapter index 4 selects position 5, and index 9 selects 10.
            view.SetSelection(Math.Min(itemIndex + 1, view.Adapter.Count));
        }
    }
}
