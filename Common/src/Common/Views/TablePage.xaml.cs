/*
 * Abstract base for pages that show a form table. The table's sections come from the subclass's
 * GetListItems. They are rebuilt on the main thread each time the binding context changes, or when
 * SetListItems is called. Subclasses add toolbar buttons with AddCloseButton or
 * AddOKCancelButtons. Closing pops the modal page and raises Closed.
 */
using System;
using System.Collections.Generic;
using Common.Controls;
using Common.Controls.Form;
using Common.Converters;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class TablePage : ExtendedContentPage
    {
        /// <summary>
        /// Overwritten by each call to AddCloseButton or AddOKCancelButtons, so it holds the button
        /// made by the latest call.
        /// </summary>
        protected ExtendedToolbarItem AcceptButton;

        public event EventHandler Closed;

        protected Grid MainGrid
        {
            get
            {
                return MyGrid;
            }
        }

        protected FormView Table
        {
            get
            {
                return MyFormView;
            }
        }

        protected PageStatusIndicator PageStatusIndicator
        {
            get
            {
                return StatusIndicator;
            }
        }

        protected MR.Gestures.StackLayout MainStackLayout
        {
            get
            {
                return MyStackLayout;
            }
        }

        protected bool EnablePullToRefresh
        {
            set
            {
                MyPullToRefreshLayout.IsPullToRefreshEnabled = value;
                // Turning pull-to-refresh on also drops any binding on the stack layout's
                // IsVisible. Turning it off leaves that binding as it is.
                if (value)
                    MyStackLayout.RemoveBinding(IsVisibleProperty);
            }
        }

        public bool TopStatusBarEnabled
        {
            get { return StatusBar.IsEnabled; }
            set { StatusBar.IsEnabled = value; }
        }

        protected TablePage()
        {
            BackgroundColor = Color.FromHex("#EEEEEE");
            InitializeComponent();
        }

        protected void SetListItems()
        {
            // GetListItems runs inside the queued action, so the sections are built on the main
            // thread even when a background thread calls this.
            Device.BeginInvokeOnMainThread(() => MyFormView.Items = GetListItems());
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            SetListItems();
        }

        /// <summary>
        /// Called each time SetListItems runs, so it must be able to run more than once.
        /// </summary>
        protected abstract List<FormSection> GetListItems();


        /// <summary>
        /// Empty by default, so the accept button of AddOKCancelButtons does nothing, and the page
        /// stays open, unless a subclass overrides this.
        /// </summary>
        protected virtual void AcceptHandler()
        {
        }

        protected void AddCloseButton(string label = "OK", bool accept = true)
        {
            AcceptButton = new ExtendedToolbarItem
            {
                Text = label.T(),
                Priority = accept ? 1 : 0,
                Order = ToolbarItemOrder.Primary,
                Command = new ClickCommand(CloseModal)
            };
            // When accept is false, the button gets priority 0 and is placed as a left bar button,
            // acting as a dismiss button.
            if (!accept)
                AcceptButton.SetIsLeftBarButton(true);
            ToolbarItems.Add(AcceptButton);
        }

        protected void AddOKCancelButtons(string acceptLabel = null)
        {
            if (acceptLabel == null)
                acceptLabel = "OK".T();

            // The cancel button is added only on iOS; on other platforms only the accept button is
            // added.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ToolbarItem cancelButton = ToolbarExtensions.CreateCloseButton(new ClickCommand(CloseModal), true);
                ToolbarItems.Add(cancelButton);
            }

            AcceptButton = new ExtendedToolbarItem
            {
                Text = acceptLabel.T(),
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
                Command = new ClickCommand(AcceptHandler)
            };

            ToolbarItems.Add(AcceptButton);
        }

        protected string TableFooterText
        {
            set
            {
                Device.BeginInvokeOnMainThread(() => FooterLabel.Text = value);
            }
        }

        void CloseModal()
        {
            Navigation.PopModalAsyncFixed(true);
            // Closed is raised right after the pop call returns, without waiting for it.
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public override void DisposePage()
        {
            base.DisposePage();
            StatusBar?.Dispose();
        }

        public bool IsProcessing
        {
            set
            {
                // One flag drives both the fade animation and the activity indicator.
                StatusIndicator.FadeAnimationEnabled = value;
                StatusIndicator.ShowActivityIndicator = value;
            }
        }
    }
}
