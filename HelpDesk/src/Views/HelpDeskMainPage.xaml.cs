/*
 * Serves as the help desk start page, routing button taps into report flows and keeping the
 * toolbar in step with the ticket outbox and settings. A report starts either from a QR scan or
 * from a location pick (a map when connected, a list when offline), and both paths end on a
 * SelectTopicPage whose send completion opens a ReceiptPage. The outbox toolbar item appears when
 * ticket actions failed, or when offline with queued actions. UpdateToolbar recomputes the toolbar
 * on outbox Changed and Failed events, on appearing, and after customer data or login refreshes.
 * Toolbar and navigation work is queued onto the main thread with Device.BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using FM;
using FM.Common.Caching;
using FM.Common.Models;
using FM.Common.ViewModels;
using FM.Common.Views;
using FM.Database;
using FM.PreventiveMaintenance.Caching;
using Calbedex.Shared.Geometry2D;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HelpDesk.Caching;
using HelpDesk.ViewModels;
using FM.Service;
using FM.Rooms.Caching;
using FM.PreventiveMaintenance;

namespace HelpDesk.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpDeskMainPage : ContentPage
    {
        /// <summary>
        /// Also serves as BindingContext; it raises the button events handled below and keeps the
        /// last scanned QR object.
        /// </summary>
        HelpDeskMainViewModel ViewModel;
        ToolbarItem OutboxItem;
        ToolbarItem QRCodeItem;

        /// <summary>
        /// Shorthand for the shared ticket-action outbox singleton, read by UpdateToolbar and fired
        /// in OnAppearing.
        /// </summary>
        private Outbox<TicketAction> Outbox => Outbox<TicketAction>.Instance;

        public HelpDeskMainPage()
        {
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));
            InitializeComponent();
            
            ViewModel = new HelpDeskMainViewModel();
            BindingContext = ViewModel;

            ViewModel.AddReportingClicked += AddReportingClicked;
            ViewModel.ContactClicked += ContactClicked;
            ViewModel.InfoClicked += InfoClicked;
            ViewModel.UserClicked += UserClicked;

            // RefreshUI unsubscribes itself, so only the first CustomerDataUpdated event after
            // construction relabels the page through this subscription.
            Settings.CustomerDataUpdated += RefreshUI;
            Outbox<TicketAction>.Instance.Changed += OutboxChanged;
            Outbox<TicketAction>.Instance.Failed += OutboxFailed;

            // Both toolbar items are built once and then only added or removed, so the Contains
            // checks in UpdateToolbar match these same instances.
            OutboxItem = new ToolbarItem
            {
                Icon = "Inbox.png",
                Text = L.T("Outbox"),
                Command = new ClickCommand(OutboxClicked),
                Order = ToolbarItemOrder.Primary,
                Priority = 1
            };

            QRCodeItem = new ToolbarItem
            {
                Icon = "QrCode.png",
                Text = L.T("QR"),
                Command = new ClickCommand(QRClicked),
                Order = ToolbarItemOrder.Primary,
                Priority = 2
            };
            
            UpdateToolbar();
        }

        /// <summary>
        /// Re-applies the translated button texts and the toolbar state; LoginComplete also calls
        /// it directly with a null EventArgs.
        /// </summary>
        void RefreshUI(object sender, EventArgs e)
        {
            Settings.CustomerDataUpdated -= RefreshUI;
            Device.BeginInvokeOnMainThread(() =>
            {
                MainButton.Text = L.T("Report");
                InfoButton.Text = L.T("Info");
                ContactButton.Text = L.T("Contact");
                UserButton.Text = L.T("User");
                UpdateToolbar();
            });
        }

        /// <summary>
        /// If camera permission is denied, nothing happens here, unlike AddReportingClicked, which
        /// falls back to manual location selection.
        /// </summary>
        async void QRClicked()
        {
            if (await DependencyService.Get<ICheckPermissionService>().RequestPermission(Permission.Camera))
            {
                await QRRequestMode();
            }
        }

        private void OutboxFailed(object sender, TicketAction e)
        {
            UpdateToolbar();
        }

        private void OutboxChanged(object sender, TicketAction e)
        {
            UpdateToolbar();
        }

        /// <summary>
        /// Each item is added only when absent and removed only when present, so repeated calls
        /// never duplicate an item.
        /// </summary>
        private void UpdateToolbar()
        {
            Device.BeginInvokeOnMainThread(() => 
            {
                // Example: with no failed actions, offline and 3 queued actions, the outbox item
                // shows; online with the same 3 queued and none failed, it is hidden.
                if (Outbox.GetFailedActions().Count > 0 || (!DependencyServiceFactory.AppUtils.IsInternetAvailable() && Outbox.GetAllActionsCount() > 0))
                {
                    if (!ToolbarItems.Contains(OutboxItem))
                        ToolbarItems.Add(OutboxItem);
                }
                else
                {
                    if (ToolbarItems.Contains(OutboxItem))
                        ToolbarItems.Remove(OutboxItem);
                }

                // The QR item needs both flags set; when QR is enabled but the button is hidden,
                // AddReportingClicked opens the scanner instead.
                if (Settings.ShowQRButtonHelpDesk && Settings.IsQREnabled)
                {
                    if (!ToolbarItems.Contains(QRCodeItem))
                        ToolbarItems.Add(QRCodeItem);
                }
                else
                {
                    if (ToolbarItems.Contains(QRCodeItem))
                        ToolbarItems.Remove(QRCodeItem);
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refresh own reportings
            if (App.IsReportingsValid())
            {
                // The reporting outbox and the ticket outbox are both fired with true, but only
                // when App.IsReportingsValid() holds; the toolbar is updated either way.
                Outbox<ReportingAction>.Instance.Fire(true);
                Outbox.Fire(true);
            }

            UpdateToolbar();
        }

        async void OutboxClicked()
        {
            Device.BeginInvokeOnMainThread(async () => 
            {
                await Navigation.PushAsyncFixed(new OutboxPage());
            });
        }

        /// <summary>
        /// The login page reports back through LoginComplete, which detaches itself again.
        /// </summary>
        async void UserClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => 
            {
                var loginPage = new HelpDeskLoginPage();
                loginPage.LoginComplete += LoginComplete;
                await Navigation.PushAsyncFixed(loginPage);
            });
        }

        void LoginComplete(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => 
            {
                var loginPage = sender as HelpDeskLoginPage;
                // The sender is cast to HelpDeskLoginPage so the handler can be removed from the
                // page that raised it.
                loginPage.LoginComplete -= LoginComplete;
                
                // The view model reloads before RefreshUI, so the toolbar is recomputed after the
                // post-login reload.
                ViewModel.ReloadAfterLogin();
                RefreshUI(this, null);
            });
        }

        /// <summary>
        /// Decision: QR enabled with the toolbar QR button hidden and camera allowed leads to
        /// scanning; a denied camera or any other setting combination leads to manual location
        /// selection.
        /// </summary>
        async void AddReportingClicked(object sender, EventArgs args)
        {
            if (Settings.IsQREnabled && !Settings.ShowQRButtonHelpDesk)
            {
                if (await DependencyService.Get<ICheckPermissionService>().RequestPermission(Permission.Camera))
                {
                   await QRRequestMode();
                }
                else
                {
                    ManualRequestMode();
                }
            }
            else
            {
                ManualRequestMode();
            }
        }

        /// <summary>
        /// The receipt page gets the view model of the ticket that was just sent.
        /// </summary>
        private async void OnSendCompleted(object sender, EditTicketViewModel viewModel)
        {
            ReceiptPage receiptPage = new ReceiptPage(viewModel);
            await Navigation.PushAsyncFixed(receiptPage);
        }

        /// <summary>
        /// Raised by SelectTopicPage with a QR object; the pushed InfoPage is not awaited.
        /// </summary>
        private void OnInfoClicked(object sender, QRObject e)
        {
            Navigation.PushAsyncFixed(new InfoPage(e));
        }

        /// <summary>
        /// Completes as soon as the push is queued on the main thread, so awaiting it does not wait
        /// for a scan.
        /// </summary>
        async Task QRRequestMode()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = new NewQrScanPage(L.T("Scan a valid QR-code"), true);
                page.QrScanned += QrRequest_QrScanned;
                // The scanner here also offers manual registration, which leads into
                // ManualRequestMode.
                page.ManualRegistrationClicked += QrRequest_ManualRegistrationClicked;
                await Navigation.PushAsyncFixed(page);
            });
        }

        /// <summary>
        /// Both handlers are detached on the first scan, so a second scan from the same page pushes
        /// no second topic page.
        /// </summary>
        async void QrRequest_QrScanned(object sender, QRObject obj)
        {
            Device.BeginInvokeOnMainThread(async () => 
            {
                var page = sender as NewQrScanPage; 
                page.QrScanned -= QrRequest_QrScanned;
                page.ManualRegistrationClicked -= QrRequest_ManualRegistrationClicked;

                // The QR object is stored on the view model before the topic page is built from
                // it.
                ViewModel.ScannedQr = obj;
                var selectTopicPage = new SelectTopicPage(ViewModel.ScannedQr, true);
                selectTopicPage.OnInfoClicked += OnInfoClicked;
                selectTopicPage.OnSendCompleted += OnSendCompleted;

                await Navigation.PushAsyncFixed(selectTopicPage);
            });
        }

        /// <summary>
        /// Connectivity decides the picker: the map-based SelectLocationPage when connected,
        /// otherwise the list-based SelectLocationFromListPage.
        /// </summary>
        void ManualRequestMode()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var selectLocationPage = new SelectLocationPage(new SelectLocationPageSettings(SelectLocationType.spaceSelection, LocationContext.Opsearch) { LotColor = 0x00FFFFFF, SelectedLotColor = 0x00FFFFFF, ShowSelectedLotName = true, ZoomToBoundsForLot = false });
                    // The map picker reports through SelectionFinishedHandler, and the list picker
                    // through LocationSelected; both handlers lead to LocationSelectedFinished.
                    selectLocationPage.SelectionFinishedHandler += LocationSelected;
                    Navigation.PushAsyncFixed(selectLocationPage);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var selectLocationPage = new SelectLocationFromListPage(SelectLocationType.spaceSelection, LocationContext.Opsearch);
                    selectLocationPage.LocationSelected += LocationSelectedFromList;

                    Navigation.PushAsyncFixed(selectLocationPage);
                });
            }
            
        }

        void LocationSelectedFromList(object sender, SelectedLocation location)
        {
            LocationSelectionFinished(location);
        }

        void LocationSelected(object sender, SelectedLocation location)
        {
            LocationSelectionFinished(location);
        }

        private async void LocationSelectionFinished(SelectedLocation location)
        {
            LocationSelectedFinished(location);
        }

         /// <summary>
         /// A positive MasterID looks up the room and then its building in the caches; any other
         /// value falls back to the location flow using the selectedLocation field.
         /// </summary>
         private async void RoomSelectionFinished(object sender, FM.Service.RoomMobile e)
        {
            if (e.MasterID > 0)
            {
                FM.Service.RoomMobile room = RoomReportCache.Instance.GetRoom(e.MasterID);
                Building build = BuildingCache.Instance.GetBuilding(room.BuildingMasterId);

                SelectTopicPage selectTopicPage = new SelectTopicPage(e.MasterID, build, true);
                selectTopicPage.OnInfoClicked += OnInfoClicked;
                selectTopicPage.OnSendCompleted += OnSendCompleted;
                await Navigation.PushAsyncFixed(selectTopicPage);
            }
            else
            {
                LocationSelectedFinished(selectedLocation);
            }
        }

        SelectedLocation selectedLocation;
        /// <summary>
        /// A selected building opens the topic page for that building; otherwise the topic page is
        /// built from the selected position and lot.
        /// </summary>
        private async void LocationSelectedFinished(SelectedLocation location)
        {
            if (location.SelectedBuilding != null)
            {
                SelectTopicPage selectTopicPage = new SelectTopicPage(location.SelectedBuilding, true);
                selectTopicPage.OnInfoClicked += OnInfoClicked;
                selectTopicPage.OnSendCompleted += OnSendCompleted;
                await Navigation.PushAsyncFixed(selectTopicPage);
            }
            else
            {
                var page = new SelectTopicPage(location.SelectedPosition, location.SelectedLot, true);
                page.OnInfoClicked += OnInfoClicked;
                page.OnSendCompleted += OnSendCompleted;
                await Navigation.PushAsyncFixed(page);
            }
        }

        /// <summary>
        /// The same detaching as in QrRequest_QrScanned, so a later scan from this page no longer
        /// starts a report.
        /// </summary>
        void QrRequest_ManualRegistrationClicked(object sender, EventArgs e)
        {
            var page = sender as NewQrScanPage;
            page.QrScanned -= QrRequest_QrScanned;
            page.ManualRegistrationClicked -= QrRequest_ManualRegistrationClicked;
            ManualRequestMode();
        }

        async void ContactClicked(object sender, EventArgs args)
        {
             await Navigation.PushAsyncFixed(new ContactPage());
        }

        /// <summary>
        /// An info scan needs camera permission; when it is denied, nothing is pushed.
        /// </summary>
        async void InfoClicked(object sender, EventArgs args)
        {
            if (await DependencyService.Get<ICheckPermissionService>().RequestPermission(Permission.Camera))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Only QrScanned is subscribed here, and each scan opens an InfoPage rather
                    // than a report.
                    var page = new NewQrScanPage(L.T("Scan a valid QR-code"));
                    page.QrScanned += Info_QrScanned;
                    await Navigation.PushAsyncFixed(page);
                });

            }
        }

        async void Info_QrScanned(object sender, QRObject obj)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = sender as NewQrScanPage;
                // The handler detaches after the first scan, so the page yields at most one
                // InfoPage.
                page.QrScanned -= Info_QrScanned;
                await Navigation.PushAsyncFixed(new InfoPage(obj));
            });
        }
    }
}
