/*
 * Builds the page in code over one OutboxViewModel that serves as BindingContext: the title, the
 * no-data label, the list items and the pull-to-refresh state are all bound by property name to
 * that view model, which is disposed when the page disappears.
 */
using Common.Utilities;
using HelpDesk.ViewModels;
using Xamarin.Forms;

namespace HelpDesk.Views
{
    /// <summary>Lists the tickets that wait in the outbox; pulling the list down sends them again.</summary>
    public class OutboxPage : ContentPage
    {
        /// <summary>
        /// Kept so that OnDisappearing disposes the same instance the bindings use.
        /// </summary>
        readonly OutboxViewModel ViewModel;

        public OutboxPage()
        {
            ViewModel = new OutboxViewModel();
            BindingContext = ViewModel;
            // nameof yields only the name "PageTitle", which the binding resolves on the
            // BindingContext set just above.
            this.SetBinding(TitleProperty, nameof(ViewModel.PageTitle));
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));

            var noData = new Label { HorizontalTextAlignment = TextAlignment.Center, Margin = 20 };
            noData.SetBinding(Label.TextProperty, nameof(ViewModel.NoDataText));
            noData.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowNoData));

            // Each row is a TextCell showing an OutboxItem's Title and Detail; the rows come from
            // the view model's SearchedItems.
            var list = new ListView { HasUnevenRows = true, IsPullToRefreshEnabled = true, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            list.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(OutboxItem.Title));
            list.ItemTemplate.SetBinding(TextCell.DetailProperty, nameof(OutboxItem.Detail));
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ViewModel.SearchedItems));
            list.SetBinding(ListView.RefreshCommandProperty, nameof(ViewModel.RefreshListCommand));
            // IsRefreshing is bound two-way by default in Xamarin.Forms, so the view model can
            // stop the spinner once the refresh command is done.
            list.SetBinding(ListView.IsRefreshingProperty, nameof(ViewModel.IsPullingToRefresh));

            Content = new StackLayout { Spacing = 0, Children = { noData, list } };
        }

        /// <summary>
        /// Runs every time the page disappears, which in Xamarin.Forms also happens when another
        /// page is pushed over it.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.DisposeViewModel();
        }
    }
}
