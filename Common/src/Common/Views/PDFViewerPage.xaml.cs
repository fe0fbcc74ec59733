/*
 * Shows a PDF from the view model in an embedded web viewer and offers a share action. The
 * constructor builds the viewer before calling Update, and subscribes to UrlChanged before that
 * call, so any local path raised during Update reaches an existing viewer. The share item
 * downloads or reuses the cached file and passes its local path to the platform share sheet.
 */
using System;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFViewerPage : ExtendedContentPage
    {
        private PDFViewerViewModel ViewModel;
        private PdfWebView OldPdfViewer;

        public PDFViewerPage(PDFViewerViewModel viewModel, bool modal, params ToolbarItem[] toolbarItems)
        {
            ViewModel = viewModel;
            BindingContext = ViewModel;
            // The handler uses OldPdfViewer, which UpdateUI assigns below, so the viewer must
            // exist before the view model raises UrlChanged.
            ViewModel.UrlChanged += ViewModel_UrlChanged;

            InitializeComponent();
            UpdateUI();

            ViewModel.Update();

            // A close button is added only for modal pages on platforms other than Android.
            if (modal && Device.RuntimePlatform != Device.Android)
            {
                var closeButton = ToolbarExtensions.CreateCloseButton(new Command(() =>
                {
                    Navigation.PopModalAsyncFixed(true);
                }), false);
                ToolbarItems.Add(closeButton);
            }

            foreach (var toolbarItem in toolbarItems)
            {
                ToolbarItems.Add(toolbarItem);
            }

            // Add share file button last on purpose
            ToolbarItems.Add(GetShareToolbarItem());
        }

        private void UpdateUI()
        {
            // Each call replaces the container's content with a new viewer, and later source
            // updates go to this instance.
            OldPdfViewer = new PdfWebView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            PdfViewerContainer.Content = OldPdfViewer;
        }

        private ToolbarItem GetShareToolbarItem()
        {
            var item = new ToolbarItem()
            {
                Icon = "Share.png",
                Order = ToolbarItemOrder.Secondary,
                Priority = 0,
                Command = new Command(OpenShareSheet)
            };
            return item;
        }

        private async void OpenShareSheet()
        {
            // An exception escaping an async void method cannot be awaited by the caller, so every
            // download or share failure is caught here and shown as an alert.
            try
            {
                var result = await DataCache.Instance.GetOrDownload(ViewModel.GetDownloadUrl());

                AppUtils.OpenShareSheet(ViewModel.PageTitle, result.LocalPath);
            }
            catch (Exception e)
            {
                await DisplayAlert("Unable to share file".UT(), null, "OK".T());
            }
        }

        private void ViewModel_UrlChanged(object sender, string localPath)
        {
            // UrlChanged may be raised off the UI thread, so setting the viewer's source is moved
            // to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                OldPdfViewer.SetSource(localPath);
            });
        }
    }
}
