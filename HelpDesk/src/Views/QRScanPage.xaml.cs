/*
 * A camera page that reads QR codes, raises QrScanned with the parsed object or
 * ManualRegistrationClicked, and then removes itself from navigation. Scanner results go through
 * Scanner_OnScanResult, and HasScanned makes it handle one result at a time. On platforms other
 * than Android, scanning is started and stopped in OnAppearing and OnDisappearing. On Android, a
 * repeating autofocus timer starts two seconds after appearing and is cancelled on disappearing by
 * swapping CancelAutofocusCTS.
 */
using System;

using Xamarin.Forms;

using ZXing.Net.Mobile.Forms;
using System.Threading;
using ZXing;
using static Common.Utilities.L;
using FM.Common.Models;
using MR.Gestures;
using System.Threading.Tasks;
using Common.Extensions;

namespace HelpDesk.Views
{
    public partial class QRScanPage : Xamarin.Forms.ContentPage
    {
        public event EventHandler<QRObject> QrScanned;
        public event EventHandler ManualRegistrationClicked;

        /// <summary>
        /// Set by the first result and cleared only after an invalid-code alert is dismissed, so
        /// further scanner callbacks are dropped meanwhile.
        /// </summary>
        public bool HasScanned = false;

        public QRScanPage(string infoText, bool showManualButton)
        {
            //ignore NavBar
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            // Created before the page can appear, so the autofocus methods always find a source to
            // capture or cancel.
            CancelAutofocusCTS = new CancellationTokenSource();
            InitializeComponent();
            textLabel.Text = infoText;
            manualButton.IsVisible = showManualButton;
            Scanner.OnScanResult += Scanner_OnScanResult;
        }

        private void ManualClicked(object sender, EventArgs eventArgs)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                Scanner.IsScanning = false;
            }

            // The event is raised before the page is removed, so subscribers can still push or
            // navigate relative to it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                ManualRegistrationClicked?.Invoke(this, EventArgs.Empty);
                Navigation.RemovePage(this);
                Scanner.IsScanning = false;
            });
        }

        private void Scanner_OnScanResult(Result result)
        {
            if (HasScanned)
                return;
            HasScanned = true;

            QRObject qrObject = QRObject.Parse(result.Text);
            if (qrObject != null)
            {
                // Outside Android, scanning stops at once, before the queued main-thread work
                // runs.
                if (Device.RuntimePlatform != Device.Android)
                {
                    Scanner.IsScanning = false;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    QrScanned?.Invoke(this, qrObject);
                    Navigation.RemovePage(this);
                    Scanner.IsScanning = false;
                });
            }
            else
            {
                // An unparsable code shows an alert, and new scans stay blocked until the user
                // closes it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(T("Invalid QR-code"), T("Scan a valid QR-code"), T("OK"));
                    HasScanned = false;
                });
            }
        }

        private void TorchToggle(object sender, EventArgs e)
        {
            Scanner.IsTorchOn = !Scanner.IsTorchOn;
        }

        private async void Cancel(object sender, EventArgs e)
        {
            //close page
            await Navigation.PopAsyncFixed(true);
            Scanner.IsScanning = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform != Device.Android)
            {
                Scanner.IsScanning = true;
            }

            DelayedStartAutoFocusing();
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                Scanner.IsScanning = false;
            }

            StopAutoFocusing();
            base.OnDisappearing();
        }

        CancellationTokenSource CancelAutofocusCTS;
        async void DelayedStartAutoFocusing()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            // Captures the current source, because StopAutoFocusing may replace the field during
            // the delay and only this captured source gets cancelled.
            var cts = CancelAutofocusCTS;
            await Task.Delay(2000);
            if (cts.IsCancellationRequested)
                return;
            // The timer refocuses every two seconds and stops once cancelled or when scanning
            // ends, because returning false ends a Device.StartTimer loop.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                if (cts.IsCancellationRequested)
                {
                    return false;
                }

                if (Scanner.IsScanning)
                    Scanner.AutoFocus();

                return Scanner.IsScanning;
            });
        }

        void StopAutoFocusing()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            // Installs a fresh source for the next appearance while cancelling the one that
            // running timers captured.
            var cts = Interlocked.Exchange(ref CancelAutofocusCTS, new CancellationTokenSource());
            cts.Cancel();
        }

        /// <summary>
        /// A tap triggers an immediate focus, but only while the scanner is active.
        /// </summary>
        void OnTapped(object sender, TapEventArgs e)
        {
            if (Scanner.IsScanning)
                Scanner.AutoFocus();
        }
    }
}
