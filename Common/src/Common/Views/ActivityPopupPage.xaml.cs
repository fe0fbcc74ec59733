/*
 * Hosts an activity popup for a view model passed in from outside: the page binds to it, forwards
 * its Closed and Succeeded events with the page as sender, animates the progress bar and lays out
 * the buttons as the view model reports changes. The view model is started only once every handler
 * is attached.
 */
using System;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPopupPage
    {
        public event EventHandler<ActivityPopupViewModelBase.ClosedEvent> Closed;
        public event EventHandler Succeeded;

        ActivityPopupViewModelBase ViewModel;

        public ActivityPopupPage(ActivityPopupViewModelBase viewModel)
        {
            ViewModel = viewModel;
            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against the view model when they are built.
            BindingContext = ViewModel;
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false;
            ViewModel.Closed += ViewModel_Closed;
            ViewModel.Succeeded += ViewModel_Succeeded;
            ViewModel.ProgressChanged += ViewModel_ProgressChanged;
            ViewModel.ButtonsChanged += ViewModel_ButtonsChanged;
            // Start runs after the subscriptions, so any events it raises reach this page's
            // handlers.
            ViewModel.Start();
            UpdateButtons();
        }

        void ViewModel_ProgressChanged(object sender, double progress)
        {
            // Each progress update animates the bar linearly over 250 ms, queued onto the main
            // thread whichever thread raised the event.
            Device.BeginInvokeOnMainThread(() => ProgressView.ProgressTo(progress, 250, Easing.Linear));
        }

        void ViewModel_Closed(object sender, ActivityPopupViewModelBase.ClosedEvent closeEvent)
        {
            Closed?.Invoke(this, closeEvent);
        }

        void ViewModel_Succeeded(object sender, EventArgs e)
        {
            Succeeded?.Invoke(this, EventArgs.Empty);
        }

        void ViewModel_ButtonsChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // With both buttons shown, Cancel sits at the start and the primary button at the
                // end; otherwise both are centered.
                var showBoth = ViewModel.ShowButton && ViewModel.ShowCancelButton;
                CancelButton.HorizontalOptions = showBoth ? LayoutOptions.StartAndExpand : LayoutOptions.CenterAndExpand;
                PrimaryButton.HorizontalOptions = showBoth ? LayoutOptions.EndAndExpand : LayoutOptions.CenterAndExpand;
            });
        }
    }
}
