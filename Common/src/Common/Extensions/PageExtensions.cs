/*
 * Wraps page, modal and popup navigation so that every push is tracked in analytics and pushed
 * pages receive OnPushed. Popped pages receive OnPopped, their page and view model are disposed,
 * and the breadcrumb is refreshed. Animation is honoured only on iOS; on other platforms every
 * transition runs without animation. The pop helpers run this cleanup on the top page before the
 * actual pop starts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Extensions {
    public static class PageExtensions {
        public static Task PushAsyncFixed(this INavigation navigation, Page page, bool animated = true) {
            Analytics.TrackPage(page);

            return navigation.PushAsync(page, animated && Device.RuntimePlatform == Device.iOS);
        }

        public static Task<Page> PopAsyncFixed(this INavigation navigation, bool animated = true) {
            return navigation.PopAsync(animated && Device.RuntimePlatform == Device.iOS);
        }

        public static async Task PushModalAsyncFixed(this INavigation navigation, Page page, bool animate = true) {
            Analytics.TrackPage(page);

            await navigation.PushModalAsync(page, animate && Device.RuntimePlatform == Device.iOS);

            if ((page as NavigationPage)?.Navigation?.NavigationStack?.FirstOrDefault() is ExtendedContentPage cp)
                cp.OnPushed();
            else if (page is ExtendedContentPage cp2)
                cp2.OnPushed();
        }

        public static Task<Page> PopModalAsyncFixed(this INavigation navigation, bool animate = true) {
            // When no modal page is open, nothing is popped and a completed task holding a new
            // blank Page is returned.
            if (!navigation.ModalStack.Any())
                return Task.FromResult(new Page());

            DisposeModalPage(navigation.ModalStack.LastOrDefault());
            return navigation.PopModalAsync(animate && Device.RuntimePlatform == Device.iOS);
        }

        private static void DisposeModalPage(Page sourceModalPage) {
            try {
                // The modal page and then every page in its navigation stack get the pop callback.
                // Any exception is reported instead of thrown, so the pop still goes ahead.
                OnPagePopped(sourceModalPage);
                ((sourceModalPage as NavigationPage)?.Navigation?.NavigationStack?.ToList())?.ForEach(OnPagePopped);
            } catch (Exception e) {
                e.ReportError();
            }
        }

        public static void DisposePage(this Page page) {
            // An ExtendedContentPage handles its own disposal and returns early, so the view-model
            // step below does not run for it here.
            if (page is ExtendedContentPage cp) {
                cp.DisposePage();
                return;
            }
            (page as IPoppingPage)?.DisposePage();

            ((page?.BindingContext as ViewModelBase))?.DisposeViewModel();
        }

        public static void OnPagePopped(Page page) {
            if (page is ExtendedContentPage cp)
                cp.OnPopped();

            if (page != null)
                DisposePage(page);

            // This runs once per page, so a modal NavigationPage holding two pages refreshes the
            // breadcrumb three times.
            BreadcrumbUtilities.UpdateBreadcrumb();
        }

        public static bool IsModalPage(this Page page) {
            var modalPage = page.Navigation.ModalStack?.LastOrDefault();

            // A modal NavigationPage counts as a match when the page is its root. With no modal
            // pages open, this returns false for any non-null page.
            return modalPage is NavigationPage modalNavPage
                ? modalNavPage.RootPage == page
                : modalPage == page;
        }

        public static Task PushPopupAsyncFixed(this INavigation navigation, PopupPage page, bool animate = true) {
            Analytics.TrackPage(page);

            // Unlike the modal push, OnPushed runs here before the popup is shown.
            if (page is ExtendedPopupPage cp)
                cp.OnPushed();

            return navigation.PushPopupAsync(page, animate && Device.RuntimePlatform == Device.iOS);
        }

        public static Task PopPopupAsyncFixed(this INavigation navigation, bool animate = true) {
            // The top popup is read from the global popup stack rather than from the navigation
            // argument. An empty stack returns a completed task without popping.
            var popupPage = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popupPage == null)
                return Task.FromResult(0);

            OnPopupPopped(popupPage);
            return navigation.PopPopupAsync(animate && Device.RuntimePlatform == Device.iOS);
        }

        public static Task PopAllPopupAsyncFixed(this INavigation navigation, bool animate = true) {
            PopupNavigation.Instance.PopupStack.ForEach(OnPopupPopped);
            return navigation.PopAllPopupAsync(animate && Device.RuntimePlatform == Device.iOS);
        }

        public static void OnPopupPopped(PopupPage page) {
            var p1 = page as ExtendedPopupPage;
            var p2 = page as ExtendedPopupPage;

            if (page is ExtendedPopupPage)
                p2.OnPopped();

            p1?.DisposePage();
            BreadcrumbUtilities.UpdateBreadcrumb();
        }

        public static Task<string> DisplayActionSheetFixed(this Page page, string title, string cancel, string destruction, params string[] buttons) {
            if ((Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP) && destruction != null) {
                // On Android and UWP the destruction label is appended as the last normal button,
                // so buttons A and B with Delete become A, B, Delete.
                buttons = buttons is not null ? new System.Collections.Generic.List<string>(buttons) { destruction }.ToArray() : new[] { destruction };

                return page.DisplayActionSheet(title, cancel, null, buttons);
            }

            return page.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        public static void SetViewModel(this Page page, ViewModelBase viewModel) {
            // Navigation is assigned before BindingContext, so the view model already has its
            // navigation service when bindings attach.
            viewModel.Navigation = new NavigationService(page);
            page.BindingContext = viewModel;
        }
    }
}
