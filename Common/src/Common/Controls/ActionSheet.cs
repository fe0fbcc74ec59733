/*
 * Shows a list of items as a popup and hands the tapped item back to the awaiting caller. Show
 * builds the sheet, creates the completion source, pushes the popup and then waits on that source.
 * Tapping an enabled row pops the popup and completes with its item, while the cancel row
 * completes with null after popping. A background tap also completes with null. Disabled rows
 * ignore press, release and tap.
 */
using System;
using Common.Extensions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Utilities;
using MR.Gestures;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grid = MR.Gestures.Grid;

namespace Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionSheet
    {
        /// <summary>
        /// Assigned only in Show. TrySetResult lets the first completion win and quietly ignores
        /// any later one.
        /// </summary>
        private TaskCompletionSource<ActionSheetItem> tcs;


        public ActionSheet(List<ActionSheetItem> items,
            string headerText,
            string headerImage,
            string detailText = null)
        {
            InitializeComponent();
            ItemList.SetItemsSource(items);

            HeaderLabel.Text = headerText;
            DetailLabel.Text = detailText;

            DetailLabel.IsVisible = !string.IsNullOrEmpty(detailText);

            if (string.IsNullOrEmpty(headerImage))
            {
                // With no image, spacing and padding are zeroed so the header text is not offset.
                HeaderInnerStack.Spacing = 0;
                HeaderInnerStack.Padding = 0;
                HeaderImage.IsVisible = false;
            }
            else
            {
                HeaderImage.Source = headerImage;
            }

            // The header, and the hairline below it, appear only when there is header text or an
            // image.
            HeaderStack.IsVisible = !string.IsNullOrEmpty(headerText) || !string.IsNullOrEmpty(headerImage);

            HeaderListHairline.IsVisible = HeaderStack.IsVisible;

        }

        public static async Task<ActionSheetItem> Show(List<ActionSheetItem> items,
            string headerText = null,
            string headerImage = null,
            string detailText = null)
        {
            var actionSheet = new ActionSheet(items, headerText, headerImage, detailText);
            actionSheet.tcs = new TaskCompletionSource<ActionSheetItem>();
            
            await CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(actionSheet);
            
            // Resolves on a tap, cancel or background click, not when the push finishes.
            return await actionSheet.tcs.Task;
        }

        protected override bool OnBackgroundClicked()
        {
            tcs.TrySetResult(null);
            return base.OnBackgroundClicked();
        }

        void Grid_OnDown(object sender, DownUpEventArgs e)
        {
            // A sender with no ActionSheetItem context counts as enabled through ?? false.
            if (GetItem(sender)?.Disabled ?? false)
                return;

            ((MR.Gestures.Grid)sender).BackgroundColor = CalbedexUtil.CalbedexLightGreenColor;
        }

        void Grid_OnUp(object sender, DownUpEventArgs e)
        {
            if (GetItem(sender)?.Disabled ?? false)
                return;
            ((MR.Gestures.Grid)sender).BackgroundColor = Color.White;
        }

        async void Grid_OnTapped(object sender, TapEventArgs e)
        {
            var item = GetItem(sender);
            // A tap on a row without an item context completes with null, like cancel.
            if (item?.Disabled ?? false)
                return;

            // Popping before completing means the caller resumes after the popup is removed.
            await CalbedexUtil.GetCurrentPage().Navigation.PopPopupAsyncFixed();

            tcs.TrySetResult(item);
        }

        async void CancelGrid_OnTapped(object sender, TapEventArgs e)
        {
            await CalbedexUtil.GetCurrentPage().Navigation.PopPopupAsyncFixed();

            tcs.TrySetResult(null);
        }

        ActionSheetItem GetItem(object sender)
        {
            return ((BindableObject)sender)?.BindingContext as ActionSheetItem;
        }
    }
}
