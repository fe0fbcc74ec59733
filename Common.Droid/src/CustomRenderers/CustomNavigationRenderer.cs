/*
 * Customizes the AppCompat navigation page toolbar. When the current page has a toolbar title
 * command, a custom clickable title view replaces the default title, and tapping it runs that
 * command with the page. The renderer watches the navigation page's CurrentPage and Title, plus
 * the current page's own Title, to refresh the toolbar, keeping one subscription to the current
 * page at a time. The toolbar reference is captured in OnViewAdded, so updates before that return
 * early. Clicks on the custom title and on the navigation icon both arrive at the same OnClick.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Common.Droid.CustomRenderers
{
    public class CustomNavigationRenderer : NavigationPageRenderer, Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Set once a Toolbar child is added; UpdateToolbar does nothing while it is null.
        /// </summary>
        Android.Support.V7.Widget.Toolbar NavToolBar;

        /// <summary>
        /// Page whose PropertyChanged is subscribed, kept so it can be detached after CurrentPage
        /// has moved on.
        /// </summary>
        private Page currentPage;

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            
            if (e.OldElement != null)
            {
                DetachCurrentPageEvents();
            }

            if (e.NewElement != null)
            {
                AttachCurrentPageEvents();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // Detach uses the stored page, not Element.CurrentPage, which already points at
                // the new page. Without it the old page would keep triggering UpdateToolbar.
                case "CurrentPage":
                    DetachCurrentPageEvents();
                    AttachCurrentPageEvents();
                    UpdateToolbar();
                    break;

                case "Title":
                    UpdateToolbar();
                    break;
            }
        }

        private void AttachCurrentPageEvents()
        {
            if (Element == null)
                return;
            
            currentPage = Element.CurrentPage;
            currentPage.PropertyChanged += CurrentPage_PropertyChanged;
        }

        private void DetachCurrentPageEvents()
        {
            if (currentPage == null)
                return;
            
            currentPage.PropertyChanged -= CurrentPage_PropertyChanged;
            currentPage = null;
        }

        void CurrentPage_PropertyChanged(object sender,System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
                UpdateToolbar();
        }

        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);

            // Only an exact Toolbar type matches; a subclass of Toolbar is not captured.
            if (child.GetType() == typeof(Android.Support.V7.Widget.Toolbar))
            {
                NavToolBar = (Android.Support.V7.Widget.Toolbar)child;
                UpdateToolbar();
            }
        }

        private void UpdateToolbar()
        {
            var toolBarSubView = NavToolBar?.FindViewById(Resource.Id.toolbarTitleViewContainer);
            if (toolBarSubView == null)
                return;

            if (Element?.CurrentPage == null)
                return;

            // Set the toolbar title
            var toolbarTitleView = toolBarSubView.FindViewById(Resource.Id.toolbarTitleView);
            var toolbarTitleCommand = Element.CurrentPage.HasToolbarTitleCommand();
            // With a title command, the custom title is shown and the default title is blanked.
            // Without one, the custom view is Gone and the navigation icon is routed to this
            // listener, whose OnClick sends a back press.
            if (toolbarTitleCommand)
            {
                // Set the title visible and enable the clickListener
                toolBarSubView.Visibility = ViewStates.Visible;

                // Enable click event for title
                toolbarTitleView.SetOnClickListener(this);

                // Set the title text
                var toolbarTitleText = toolbarTitleView.FindViewById<TextView>(Resource.Id.toolbarTitleTextView);
                // Only the text is refreshed here, so a title change on the page just rewrites
                // this TextView.
                toolbarTitleText.SetText(Element.CurrentPage.Title, TextView.BufferType.Normal);

                // Hide the default title
                NavToolBar.Title = "";
            }
            else
            {
                // Set the title invisible
                toolBarSubView.Visibility = ViewStates.Gone;

                // Enable click event for back button (we have to reset to the normal behavior!)
                NavToolBar.SetNavigationOnClickListener(this);
            }
           
        }

        void Android.Views.View.IOnClickListener.OnClick(Android.Views.View toolBarSubView)
        {
            // The title view's id selects the command branch; any other view, including the
            // navigation icon, is treated as back.
            if (toolBarSubView.Id == Resource.Id.toolbarTitleView)
            {
                // The command receives the current page as its parameter.
                var command = Element.CurrentPage.GetToolbarTitleCommand();
                if (command != null)
                    command.Execute(Element.CurrentPage);
            }
            else
            {
                // Touching the NavigationBack button has the same effect as the hardcoded back button
                Element.SendBackButtonPressed();
            }
        }
    }

}
