/*
 * Thin wrapper around a single Page that exposes pushing pages, showing action sheets and showing
 * alerts, so view models can navigate without holding the page themselves.
 */
using System.Threading.Tasks;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.ViewModels
{
    public class NavigationService
    {
        /// <summary>
        /// Every call goes through this page, so it must stay attached to the navigation stack it
        /// should push onto.
        /// </summary>
        private Page page;

        public int NavigationStackCount
        {
            // Null-safe at every step, returning 0 when there is no page or navigation.
            get { return page?.Navigation?.NavigationStack?.Count ?? 0 ; }
        }

        public bool IsModalPage
        {
            // Unlike NavigationStackCount, this reads the page without a null check.
            get { return page.IsModalPage(); }
        }

        public NavigationService(Page page)
        {
            this.page = page;
        }

        public async Task PushModalAsync(Page page)
        {
            // The parameter shadows the field, so this.page is the host page and page is the one
            // being pushed.
            await this.page.Navigation.PushModalAsyncFixed(page);
        }

        public async Task PushAsync(Page page)
        {
            await this.page.Navigation.PushAsyncFixed(page);
        }

        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var result = await page.DisplayActionSheetFixed(title, cancel, destruction, buttons); 
            return result;
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await page.DisplayAlert(title, message, accept, cancel);
        }

        public async Task DisplayAlert(string title, string message, string cancel)
        {
            await page.DisplayAlert(title, message, cancel);
        }
    }
}
