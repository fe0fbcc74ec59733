/*
 * Shows a full-screen image gallery whose content comes from a GalleryViewModel built from the
 * selected image URL and the full item list. The constructor binds the view model before loading
 * the XAML, builds a toolbar row holding a close button and any caller-supplied buttons, and
 * starts fading the bottom caption out. Each change of the view model's CurrentPosition fades the
 * caption out again, and a tap toggles it. Closing by the close button or by a downward swipe
 * disposes images carrying the gallery tag and then raises Closed.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MR.Gestures;
using Common.ViewModels;
using Common.Controls;
using Common.Utilities;
using CarouselView.FormsPlugin.Abstractions;
using System.ComponentModel;

namespace Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryPage : Xamarin.Forms.ContentPage
    {
         public static readonly string DisposeAllGalleryImages = "dispose_gallery_images";

        GalleryViewModel ViewModel;
        public event EventHandler Closed;
        
        public bool SwipeDownToClose = true; 
        /// <summary>
        /// Set at the start of each fade rather than when it ends, so a tap during a fade toggles
        /// against the state the caption is heading to.
        /// </summary>
        bool BottomCaptionIsShown = true;


        public GalleryPage (
            string selectedImageURL, 
            List<GalleryItem> allImages, 
            List<ToolbarItem> toolbarItems = null,
            PageStyle pageStyle = PageStyle.Dark,
            CloseStyle closeStyle = CloseStyle.Close
            )
		{
            // The view model is created and bound before InitializeComponent so the XAML bindings
            // resolve against it when the page loads.
            ViewModel = new GalleryViewModel(selectedImageURL, allImages, pageStyle, closeStyle);
            BindingContext = ViewModel;

            InitializeComponent ();
            AddToolbarItems(toolbarItems);

            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;

            // The caption starts fully visible and fades out over three seconds after the page
            // opens.
            StartHideCaption(3000);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
        protected override bool OnBackButtonPressed()
        {
            // The back button disposes the tagged images but does not raise Closed.
            Dispose();
            return base.OnBackButtonPressed();
        }
        void AddToolbarItems(List<ToolbarItem> toolbarItems)
        {
            // The toolbar spans the full width (proportional width 1), while its y offset and
            // absolute height are per-platform values taken from CalbedexUtil.OnPlatform.
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(ToolbarStack, new Rectangle(0, (double)CalbedexUtil.OnPlatform(22,0,0),1,CalbedexUtil.OnPlatform(44,60, 50)));
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(ToolbarStack, AbsoluteLayoutFlags.WidthProportional);

            var closeButton = new FrameButton
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                ButtonCommand = new ClickCommand(() => OnClose()),
                BackgroundColor = Color.Transparent,
                DoOpacityHighlighting = true
            };
            closeButton.SetBinding(FrameButton.ImageProperty, nameof(GalleryViewModel.CloseButtonSource));
            ToolbarStack.Children.Add(closeButton);

            // The close button is added first, so it stays leftmost and is still present when no
            // extra items are given.
            if (toolbarItems == null)
                return;
            foreach(var toolbarItem in toolbarItems)
            {
                var button = new FrameButton
                {
                    Image = toolbarItem.Icon,
                    HorizontalOptions = LayoutOptions.End,
                    ButtonCommand = toolbarItem.Command,
                    BackgroundColor = Color.Transparent,
                    DoOpacityHighlighting = true
                };
                ToolbarStack.Children.Add(button);
            }
        }

        void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs p)
        {
            if (p.PropertyName == nameof(GalleryViewModel.CurrentPosition))
                StartHideCaption();
        }
        async void StartHideCaption(uint animationLength = 2000)
        {
            // Cancelling and resetting opacity to 1 makes every position change restart a full
            // fade instead of continuing a partial one.
            BottomCaptionFrame.CancelAnimations();
            BottomCaptionFrame.Opacity = 1;
            BottomCaptionIsShown = false;
            await BottomCaptionFrame.FadeTo(0, animationLength);
        }
        async void StartShowCaption(uint animationLength = 1000)
        {
            BottomCaptionFrame.CancelAnimations();
            BottomCaptionFrame.Opacity = 0;
            BottomCaptionIsShown = true;
            await BottomCaptionFrame.FadeTo(1, animationLength);
        }

        void Handle_Swiped(object sender, SwipeEventArgs e)
        {
            // A downward swipe closes the page only when the view model reports scrolling enabled
            // and SwipeDownToClose is set; other directions are ignored.
            if (ViewModel.IsScollEnabled && SwipeDownToClose && e.Direction == Direction.Down)
            {
                OnClose();
            }
        }
        void OnClose()
        {
            Dispose();
            Closed?.Invoke(this, EventArgs.Empty);
        }
        public void Dispose()
        {
            CachedImage2.DiposeImagesWithTag(DisposeAllGalleryImages);
        }
        void AbsoluteLayout_OnTapped(object sender, TapEventArgs e)
        {
            // A tap toggles the caption with a quick 100 ms fade in the opposite direction.
            if (BottomCaptionIsShown)
                StartHideCaption(100);
            else
                StartShowCaption(100);
        }
    }
}
