/*
 * Asks the user to confirm they are ready for TwinBIM before it opens. Show builds the popup
 * through the private constructor, which sets the localized text, sizes the image and wires the
 * buttons, then pushes the popup onto the popup stack. Each button clears the popup stack before
 * running the caller's cancel or accept action.
 */
using System;
using System.Collections.Generic;
using Common.DependencyServices;
using Common.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwinBIMInfoPopup : CalbedexPopup
    {
        private TwinBIMInfoPopup(Action acceptAction, Action cancelAction)
        {
            InitializeComponent();
            // Tapping outside the popup does not close it.
            CloseWhenBackgroundIsClicked = false;
            TitleText = L.T("Are you ready for TwinBIM?");
            InfoLabel.Text = L.T("TwinBIM_Get_Ready", "Before you continue, you need to make sure that you stand in the same rum with the same position in the real world and in the model on your device.");
            InfoImage.Source = ImageSource.FromResource("Field.Resources.TwinBIMInfoImage.jpg");
            // The image is square, 70% of the device width capped at 300, so a width of 360 gives
            // 252.
            InfoImage.WidthRequest = InfoImage.HeightRequest = Math.Min(300, DependencyServiceFactory.AppUtils.GetDeviceDimensions().Width * 0.7);
            SetupButtons(cancelAction, acceptAction);
            ScrollView.SizeChanged += ScrollView_SizeChanged;
        }

        private void SetupButtons(Action cancelAction, Action acceptAction)
        {
            Buttons = new List<PopupButton>
            {
                new PopupButton
                {
                    Title = L.T("Cancel"),
                    ClickedCommand = new Command(async () =>
                    {
                        // Awaited so the callback runs only after every popup, not just this one,
                        // has been removed.
                        await PopupNavigation.PopAllAsync(true);
                        cancelAction?.Invoke();
                    })
                },
                new PopupButton
                {
                    IsPrimary = true,
                    Title = L.T("Open TwinBIM"),
                    ClickedCommand = new Command(async () =>
                    {
                        await PopupNavigation.PopAllAsync(true);
                        acceptAction?.Invoke();
                    })
                }
            };
        }

        private void ScrollView_SizeChanged(object sender, EventArgs e)
        {
            var dimensions = DependencyService.Get<IAppUtils>().GetDeviceDimensions();
            bool isLandscape = dimensions.Width > dimensions.Height;
            if (Device.Idiom == TargetIdiom.Tablet || isLandscape)
            {
                // Tablets and landscape screens get min(width - 20, 400), so a width of 1024 gives
                // 400.
                ScrollView.WidthRequest = Math.Min(dimensions.Width - 20, 400);
                return;
            }
            // -1 clears the width request, so phones in portrait get the default width.
            ScrollView.WidthRequest = -1;
        }

        public static void Show(Action acceptAction, Action cancelAction)
        {
            var popup = new TwinBIMInfoPopup(acceptAction, cancelAction);
            // The push is not awaited, so Show returns before the popup appears.
            PopupNavigation.Instance.PushAsync(popup, true);
        }
    }
}
