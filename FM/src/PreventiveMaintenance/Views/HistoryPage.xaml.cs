/*
 * Shows the history list for a scanned object and handles load failures and item taps. The
 * QRObject constructor builds its own view model, subscribes to its failure event and starts
 * loading. The other constructor takes a ready view model and neither subscribes nor loads. A
 * failure shows an alert, leaves the page and clears the busy flag.
 */
using System;
using FM.PreventiveMaintenance.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using FM.Common.Models;
using Common.Utilities;
using FM.Service;
using static FM.Service.WS;

namespace FM.PreventiveMaintenance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : ContentPage
    {
        private HistoryViewModel ViewModel;

        public HistoryPage(QRObject obj)
        {
            ViewModel = new HistoryViewModel(obj);

            ViewModel.UpdateFailed += ViewModel_UpdateFailed;

            BindingContext = ViewModel;
            InitializeComponent();
            ViewModel.Update();
        }

        public HistoryPage(HistoryViewModel historyViewModel)
        {
            ViewModel = historyViewModel;

            BindingContext = ViewModel;

            InitializeComponent();
        }

        private void ViewModel_UpdateFailed(object sender, string message)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert(L.T("Error"), message, L.T("OK"));
                // IsBusy is cleared only after the alert is closed and the page has been popped.
                await Navigation.PopAsyncFixed();
                ViewModel.IsBusy = false;
            });
        }

        async void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            var item = (HistoryItem) e.Item;

            // For example, a topic "Filter" and a description "Replaced" give the text Filter,
            // then a new line, then "Replaced" in quotes.
            var text = string.Format("{0}\n\"{1}\"", item.Topic, item.Description);

            await DisplayAlert(item.DateText, text, "OK");

            //Deselect Item
            ListView.SelectedItem = null;
        }
    }
}
