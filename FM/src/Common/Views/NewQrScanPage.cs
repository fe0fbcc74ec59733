/*
 * Shows a full-screen ZXing scanner page that parses a scanned code into a QRObject, closes
 * itself, and then reports the result through QrScanned, or reports a manual-registration request
 * through ManualRegistrationClicked. The constructor wires the overlay's cancel, torch, manual and
 * tap events to this page's handlers. The HasScanned flag drops extra scan results, and an
 * unparseable code shows an alert instead. On Android, when the active settings have
 * RequiresCameraFix set, the page is removed from the navigation stack instead of being popped.
 * Android also runs a repeating autofocus timer that starts when the page appears and is cancelled
 * when it disappears.
 */
#region

using Common.Extensions;
using Common.Utilities;
using FM.Common.Caching;
using FM.Common.Controls;
using FM.Common.Models;
using FM.Service;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;

#endregion

namespace FM.Common.Views
{
    public class NewQrScanPage : ZXingScannerPage
    {
        /// <summary>
        /// The base page gets a new QROverlay as its overlay, which is what makes the cast to
        /// QROverlay below succeed.
        /// </summary>
        public NewQrScanPage(string infoText, bool showManualButton = false) : base(null, new QROverlay())
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, L.T("Back"));

            // A source must exist before OnAppearing, because DelayedStartAutoFocusing captures
            // this field.
            CancelAutofocusCTS = new CancellationTokenSource();
            OnScanResult += Scanner_OnScanResult;

            var qrOverlay = (QROverlay)Overlay;
            qrOverlay.SetInfoText(infoText);
            qrOverlay.SetManulButtonVisible(showManualButton);
            qrOverlay.CancelClicked += CancelClicked;
            qrOverlay.TorchClicked += TorchToggle;
            qrOverlay.ManualClicked += ManualClicked;
            qrOverlay.Tapped += OnTapped;
        }

        public event EventHandler ManualRegistrationClicked;
        private void ManualClicked(object sender, EventArgs eventArgs)
        {
            ClosePage(() => { ManualRegistrationClicked?.Invoke(this, EventArgs.Empty); });
        }

        public event EventHandler<QRObject> QrScanned;
        public bool HasScanned;
        /// <summary>
        /// HasScanned is set before parsing, so a second result that arrives before the page closes
        /// is ignored. After a valid code it stays true, and it is reset only after the
        /// invalid-code alert is dismissed, which lets scanning resume.
        /// </summary>
        private void Scanner_OnScanResult(Result result)
        {
            //just incase we scan 2 at once
            if (HasScanned)
                return;
            HasScanned = true;
            var obj = QRObject.Parse(result.Text);
            if (obj != null)
            {
                ClosePage(() => { QrScanned?.Invoke(this, obj); });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(L.T("Invalid QR-code"), L.T("Scan a valid QR-code"), L.T("OK"));
                    HasScanned = false;
                });
            }
        }

        /// <summary>
        /// The help-desk flag decides which settings store is read. The camera-fix path runs the
        /// callback first, then removes the page, then stops scanning. The default path stops
        /// analysis and scanning, pops the page without animation, and only then runs the callback.
        /// </summary>
        private void ClosePage(Action callback)
        {

            if (Device.RuntimePlatform == Device.Android)
            {
                if ((WS.IsHelpDesk && Database.Settings.RequiresCameraFix) || (!WS.IsHelpDesk && UserCache.Instance.Settings.RequiresCameraFix))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsAnalyzing = false;
                        callback();
                        Navigation.RemovePage(this); 
                        IsScanning = false;
                    });
                    return;
                }
            }
            Device.BeginInvokeOnMainThread(async () =>
            { 
                IsAnalyzing = false;
                IsScanning = false;
                await Navigation.PopAsyncFixed(false);
                callback();
            });
        }

        private CancellationTokenSource CancelAutofocusCTS;

        private void TorchToggle(object sender, EventArgs e)
        {
            ToggleTorch();
        }

        //make sure there is a way to close the scanner without scan
        private bool closed = false;
        /// <summary>
        /// The closed flag turns repeated cancels into no-ops, and nothing here resets it. The
        /// camera-fix branches mirror ClosePage's removal path, and the default branch pops with
        /// animation.
        /// </summary>
        private async void CancelClicked(object sender, EventArgs e)
        {
            if (!closed)
            {
                closed = true;
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (WS.IsHelpDesk)
                    {
                        if (Database.Settings.RequiresCameraFix)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                Navigation.RemovePage(this);
                                IsAnalyzing = false;
                                IsScanning = false;
                            });
                            return;
                        }
                    }
                    else
                    {

                        if (UserCache.Instance.Settings.RequiresCameraFix)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                Navigation.RemovePage(this);
                                IsAnalyzing = false;
                                IsScanning = false;
                            });
                            return;
                        }
                    }
                }
                IsScanning = false;
                IsAnalyzing = false;
                await Navigation.PopAsyncFixed(true); 
            }
        }

        /// <summary>
        /// Returning true suppresses the default back navigation, so closing always goes through
        /// CancelClicked.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CancelClicked(this, null);
            return true;
        }

        /// <summary>
        /// A tap triggers an autofocus only while the camera is scanning.
        /// </summary>
        private void OnTapped(object sender, EventArgs eventArgs)
        {
            if (IsScanning)
                AutoFocus();
        }

        /// <summary>
        /// The loop keeps the token source that was current when it started, so a later
        /// StopAutoFocusing that replaces the field still cancels it. For a page that appears at
        /// 0s, the loop waits until 2s and then focuses at about 4s, 6s and so on, stopping once
        /// cancelled or no longer scanning.
        /// </summary>
        private async void DelayedStartAutoFocusing()
        {
            if (Device.RuntimePlatform != Device.Android)
                return;

            // The iOS implementation tap-to-focus is so heavy-handed that while tapped it cannot scan
            // anything. In addition, just by waiting a random 2s it will not be focused ever again.
            // It is however possible to trigger focusing multiple times which will actually take
            // effect on iOS.

            var cts = CancelAutofocusCTS;
            await Task.Delay(2000);
            if (cts.IsCancellationRequested)
                return;
            Device.StartTimer(TimeSpan.FromSeconds(2),
                () =>
                {
                    if (cts.IsCancellationRequested)
                        return false;
                    if (IsScanning)
                    {
                        AutoFocus();
                        return true;
                    }
                    return false;

                });
        }

        private void StopAutoFocusing()
        {
            if (Device.RuntimePlatform != Device.Android)
                return;
            // The exchange installs a fresh source and cancels the old one in one step, so the
            // next OnAppearing starts a loop with an uncancelled token.
            Interlocked.Exchange(ref CancelAutofocusCTS, new CancellationTokenSource()).Cancel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing(); 
            // Scanning is turned on here only on non-Android platforms.
            if (Device.RuntimePlatform != Device.Android)
                IsScanning = true;
            DelayedStartAutoFocusing();
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform != Device.Android)
                IsScanning = false;
            StopAutoFocusing();
            base.OnDisappearing(); 
        }
    }
}
