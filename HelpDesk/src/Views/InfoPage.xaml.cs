/*
 * Shows details for a QRObject through an InfoViewModel and opens detail pages when that view
 * model raises click events. The constructor attaches the handlers and sets the binding context
 * before starting the update and loading the XAML. A failed update shows an alert and then leaves
 * the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HelpDesk.ViewModels;
using Common.Extensions;
using Common.Utilities;
using FM.Common.Models;
using FM.PreventiveMaintenance.Views;

namespace HelpDesk.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {
        private InfoViewModel ViewModel;

        public InfoPage(QRObject qr)
        {
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));

            ViewModel = new InfoViewModel(qr);
            // Handlers are attached before Update is called, so events raised during the update
            // are not missed.
            ViewModel.UpdateFailed += ViewModel_UpdateFailed;
            ViewModel.ServiceLevelClicked += OnServiceLevelClick;
            ViewModel.HistoryClicked += OnHistoryClick;
            ViewModel.MasterDataClicked += OnMasterDataClick;
            ViewModel.NoticeBoardClicked += OnNoticeBoardClick;
            BindingContext = ViewModel;

            ViewModel.Update();

            InitializeComponent();
        }

        private void ViewModel_UpdateFailed(object sender, string message)
        {
            // The failure event may arrive off the UI thread, so the alert and navigation run on
            // the main thread; the alert is awaited before popping so the message appears first.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert(L.T("Error"), message, L.T("OK"));
                await Navigation.PopAsyncFixed();
            });
        }

        private async void OnServiceLevelClick(object sender, EventArgs args)
        {
            // Each click pushes a new page that shares the matching child view model from
            // InfoViewModel, rather than building its own.
            await Navigation.PushAsyncFixed(new ServiceLevelPage
            {
                BindingContext=ViewModel.ServiceLevelViewModel
            });
        }

        private async void OnHistoryClick(object sender, EventArgs args)
        {
            // HistoryPage receives its view model through the constructor instead of through
            // BindingContext.
            await Navigation.PushAsyncFixed(new HistoryPage(ViewModel.HistoryViewModel));
        }

        private async void OnMasterDataClick(object sender, EventArgs args) 
        {
            await Navigation.PushAsyncFixed(new MasterDataPage {
                BindingContext = ViewModel.MasterDataViewModel
            });
        }

        private async void OnNoticeBoardClick(object sender, EventArgs args) 
        {
            await Navigation.PushAsyncFixed(new NoticeBoardPage{
                BindingContext = ViewModel.NoticeViewModel
            });
        }
    }
}
