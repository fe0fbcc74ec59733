using System;
using System.ComponentModel;
using Android.Content;
using Android.Support.V4.Widget;
using Common.Controls;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers
{
    /// <summary>
    /// Shows a PullToRefreshLayout in Android's swipe-refresh view. A pull runs RefreshCommand;
    /// the spinner follows IsRefreshing and the gesture IsPullToRefreshEnabled.
    /// </summary>
    public class PullToRefreshLayoutRenderer : ViewRenderer<PullToRefreshLayout, SwipeRefreshLayout>
    {
        /// <summary>
        /// Start hook called by CommonInit; the renderer itself is registered with the others.
        /// </summary>
        public static void Init()
        {
        }

        public PullToRefreshLayoutRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<PullToRefreshLayout> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;

            if (Control == null)
            {
                SetNativeControl(new SwipeRefreshLayout(Context));
                Control.Refresh += OnRefresh;
            }
            UpdateEnabled();
            UpdateRefreshing();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == PullToRefreshLayout.IsPullToRefreshEnabledProperty.PropertyName)
                UpdateEnabled();
            else if (e.PropertyName == PullToRefreshLayout.IsRefreshingProperty.PropertyName)
                UpdateRefreshing();
        }

        /// <summary>
        /// The spinner stays only if the command turned IsRefreshing on.
        /// </summary>
        void OnRefresh(object sender, EventArgs e)
        {
            var command = Element?.RefreshCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
            UpdateRefreshing();
        }

        void UpdateEnabled()
        {
            Control.Enabled = Element.IsPullToRefreshEnabled;
        }

        void UpdateRefreshing()
        {
            if (Control != null && Element != null)
                Control.Refreshing = Element.IsRefreshing;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
                Control.Refresh -= OnRefresh;
            base.Dispose(disposing);
        }
    }
}
