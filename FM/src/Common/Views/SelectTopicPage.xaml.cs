/*
 * Shows a list of topics to pick from, backed by a SelectTopicViewModel that each constructor
 * builds from a QR object, room ID, building, lot or location. Init binds that view model, hooks
 * its info and history button events, and then builds the XAML. Picking a topic either opens an
 * EditTicketPage, passing this page's info and send-completed handlers on to it, or raises
 * TopicSelected, depending on IsBeforeReportingPage.
 */
using Xamarin.Forms;
using FM.Common.ViewModels;
using FM.PreventiveMaintenance.Views;
using FM.Common.Caching;
using FM.Common.Models;
using FM.Service;
using Common.Extensions;

namespace FM.Common.Views
{
    public partial class SelectTopicPage
    {
        protected SelectTopicViewModel ViewModel; 
        public event System.EventHandler<TopicMobile> TopicSelected;
        public event System.EventHandler<QRObject> OnInfoClicked;

        public event System.EventHandler<EditTicketViewModel> OnSendCompleted;

        public SelectTopicPage(QRObject qrObject, bool isBeforeReportingPage = true)
        {
            // With only a QR object, the building is passed as null.
            this.ViewModel = new ViewModels.SelectTopicViewModel(qrObject, null, isBeforeReportingPage);
            this.Init();
        }

        public SelectTopicPage(QRObject qrObject, Building building, bool isBeforeReportingPage = true)
        {
            this.ViewModel = new ViewModels.SelectTopicViewModel(qrObject, building, isBeforeReportingPage);
            this.Init();
        }

        public SelectTopicPage(int roomMasterID, Building building, bool isBeforeReportingPage = true)
        {
            this.ViewModel = new ViewModels.SelectTopicViewModel(roomMasterID, building, isBeforeReportingPage);
            this.Init();
        }

        public SelectTopicPage(Building building, bool isBeforeReportingPage = true)
        {
            // With only a building, the QR object is passed as null.
            this.ViewModel = new ViewModels.SelectTopicViewModel(null, building, isBeforeReportingPage);
            this.Init();
        }

        public SelectTopicPage(Lot lot, bool isBeforeReportingPage = true)
        {
            this.ViewModel = new ViewModels.SelectTopicViewModel(lot, isBeforeReportingPage);
            this.Init();
        }

        public SelectTopicPage(Calbedex.Shared.Geometry2D.Double2? location, Lot lot, bool isBeforeReportingPage = true)
        {
            this.ViewModel = new ViewModels.SelectTopicViewModel(location, lot, isBeforeReportingPage);
            this.Init();
        }

        private void Init()
        {
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, global::Common.Utilities.L.T("Back"));

            // BindingContext is set before InitializeComponent, so the XAML bindings resolve
            // against the view model as soon as they are created.
            this.BindingContext = this.ViewModel;
            ViewModel.InfoButtonClickHandler += this.InfoButtonClicked;
            ViewModel.HistoryButtonClickHandler += this.HistoryButtonClicked;

            InitializeComponent();
        }

        private void InfoButtonClicked(object sender, System.EventArgs eventArgs)
        {
            this.OnInfoClicked?.Invoke(this, this.ViewModel.QrObject);
        }

        private void HistoryButtonClicked(object sender, System.EventArgs eventArgs)
        {
            // The history page is built from the view model's QR object.
            this.Navigation.PushAsyncFixed(new HistoryPage(this.ViewModel.QrObject));
        }

        private void SearchTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs args)
        {
            // The search runs again on every text change, so the list filters while the user
            // types.
            this.ViewModel.PerformSearch(args.NewTextValue);
        }

        /// <summary>
        /// Search already runs as the text changes, so pressing the search button only takes focus
        /// off the search bar.
        /// </summary>
        private void SearchButtonPressed(object sender, System.EventArgs e)
        {
            (sender as Xamarin.Forms.SearchBar)?.Unfocus();
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.ViewModel.IsBeforeReportingPage)
            {
                // A null selection comes from OnAppearing clearing the list, so it is ignored
                // here.
                if (e.SelectedItem != null)
                {
                    EditTicketPage page = null;

                    // The order of checks sets the precedence: a building or QR object wins, then
                    // a location together with the lot, then a lot alone. If none is set, nothing
                    // is pushed.
                    if (this.ViewModel.Building != null || this.ViewModel.QrObject != null)
                    {
                        page = new EditTicketPage(this.ViewModel.QrObject, this.ViewModel.Building, e.SelectedItem as TopicMobile);
                    }
                    else if (this.ViewModel.Location != null)
                    {
                        page = new EditTicketPage(this.ViewModel.Location.Value, this.ViewModel.Lot, e.SelectedItem as TopicMobile);
                    }
                    else if (this.ViewModel.Lot != null)
                    {
                        page = new EditTicketPage(this.ViewModel.Lot, e.SelectedItem as TopicMobile);
                    }

                    if (page != null)
                    {
                        // These lines add the delegates subscribed to this page at this moment.
                        // Handlers attached to this page later are not passed on to the ticket
                        // page.
                        page.OnInfoClicked += this.OnInfoClicked;
                        page.OnSendCompleted += this.OnSendCompleted;

                        await this.Navigation.PushAsyncFixed(page);
                    }
                }
            }

            else if (e.SelectedItem != null)
            {
                // If the selected item is not a TopicMobile, the 'as' cast makes the event
                // argument null.
                this.TopicSelected?.Invoke(this, e.SelectedItem as TopicMobile);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (this.ItemsListView != null)
            {
                // Clearing the selection lets the same row be tapped again after returning. The
                // event this raises carries a null item and is ignored.
                this.ItemsListView.SelectedItem = null;
            }
        }
    }
}
