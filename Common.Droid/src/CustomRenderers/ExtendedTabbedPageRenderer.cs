/*
 * Shows a tabbed page as a bottom tab bar with the selected child page's native view above it, and
 * switches pages by hiding and showing their renderers instead of rebuilding them. The Forms
 * element drives it through three events (badge updated, pages reset, current page set), which are
 * subscribed in InitializeElement and removed in ClearElement. The bar drives it back through tab
 * click callbacks and through a touch listener on each tab, which can cancel a tap the element
 * refuses. The bar, the badge map keyed by tab index, the page shown and the page list are shared
 * state, and ClearElement tears down all of them before InitializeElement builds them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using BottomNavigationBar;
using BottomNavigationBar.Listeners;
using Common.Controls;
using Common.Droid.CustomRenderers;
using Common.Extensions;
using Common.Views;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Object = Java.Lang.Object;
using Resource = Common.Droid.Resource;

[assembly: ExportRenderer(typeof(ExtendedTabbedPage), typeof(ExtendedTabbedPageRenderer))]
namespace Common.Droid.CustomRenderers
{
    /// <summary>
    /// Acts as the bar's tab click listener and as the touch listener of every tab view, so both
    /// callbacks land on this instance.
    /// </summary>
    class ExtendedTabbedPageRenderer : VisualElementRenderer<ExtendedTabbedPage>, IOnTabClickListener, global::Android.Views.View.IOnTouchListener
    {
        BottomBar bottomBar;
        Page currentPage;
        /// <summary>
        /// Badges that exist, keyed by tab index. It is null between ClearElement and the next
        /// InitBottomBar, so UpdateBadge must not run in that window.
        /// </summary>
        Dictionary<int,BottomBarBadge> Badges;
        bool isDisposed;
        /// <summary>
        /// Stays Default until the first size change records an orientation. After that, a real
        /// switch between portrait and landscape rebuilds the bar.
        /// </summary>
        ScreenOrientation screenOrientation;

        /// <summary>
        /// One dp in pixels. It is added to the bar's item height for layout but is not drawn as
        /// part of the bar.
        /// </summary>
        int TopBorderHeight => Utils.CommonUtils.PixelsFromDp(1);
        
        /// <summary>
        /// Copy of the element's children taken at initialization. These are the pages whose
        /// renderers and stacks are disposed on clear.
        /// </summary>
        List<Page> CurrentPages = new List<Page>();

        public ExtendedTabbedPageRenderer()
        {
            // Turns off the base class's automatic creation of child renderers, because page
            // renderers are created and added here when a tab is selected.
            AutoPackage = false;
        }

        #region Handling Lifecycle

        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedTabbedPage> e)
        {
            base.OnElementChanged(e);

            // The old element is cleared first so its event handlers, bar and page renderers are
            // gone before the new element builds its own.
            if (e.OldElement != null)
            {
                ClearElement(e.OldElement);
            }
            
            if (e.NewElement != null)
            {
                InitializeElement(e.NewElement);
            }
        }
        
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
        
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            SendAppearing(Element);
        }

        protected override void OnDetachedFromWindow()
        {
            SendDisappearing(Element);
            base.OnDetachedFromWindow();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                // Disposing counts as the page disappearing. The flag keeps a second Dispose call
                // from clearing twice.
                SendDisappearing(Element);

                isDisposed = true;

                ClearElement(Element);
            }

            base.Dispose(disposing);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Element == null)
            {
                return;
            }

            var width = r - l;
            var height = b - t;

            // The first pass lets the bar size its item container within the available height. The
            // second pass fixes the bar to exactly that container height.
            bottomBar.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
            bottomBar.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(bottomBar.ItemContainer.MeasuredHeight, MeasureSpecMode.Exactly));

            var navbarHeight = bottomBar.ItemContainer.MeasuredHeight + TopBorderHeight;
            // The bar sits at the bottom of the view. With t=0, b=1920 and an item height of 168,
            // it spans y=1752 to 1920.
            bottomBar.Layout(0, height - (navbarHeight - TopBorderHeight), width, height);

            // Converts pixels to Forms units for the page. At density 3, a width of 1080 px
            // becomes 360.
            var density = Android.Content.Res.Resources.System.DisplayMetrics.Density;
            var realWidth = width /density;
            var realHeight = (height - navbarHeight) / density;

            // Only the visible page is laid out, in the area above the bar. Hidden pages keep
            // their last layout.
            if (currentPage != null)
            {
                var pageRenderer = Platform.GetRenderer(currentPage);
                pageRenderer.Element.Measure(realWidth, realHeight);
                pageRenderer.Element.Layout(new Rectangle(0, 0, realWidth, realHeight));
                pageRenderer.UpdateLayout();
            }
        }
        
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Size changes are the only place where orientation is checked.
            OrientationChanged();
        }

        #endregion

        #region Handling TabSelected

        public void OnTabSelected(int newTabIndex)
        {
            SelectTab(newTabIndex);
        }

        /// <summary>
        /// Tapping the selected tab again returns its navigation stack to the root page. Any other
        /// page is selected normally.
        /// </summary>
        public void OnTabReSelected(int tabIndex)
        {
            var tab = Element.Children[tabIndex];
            if (tab == currentPage)
            {
                PopToCurrentPageRoot();
            }
            else
            {
                SelectTab(tabIndex);
            }
        }
        
        private void SelectTab(int newTabIndex)
        {
            LoadPageContent(newTabIndex);
        }
        
        bool global::Android.Views.View.IOnTouchListener.OnTouch(global::Android.Views.View v, MotionEvent e)
        {
            // Only the finger-up of a tap is checked. All other actions pass through untouched.
            if (e.Action != MotionEventActions.Up)
                return false;

            // -1 means the view is not a tab. When the element allows the tab, false is returned
            // so the bar's normal click handling selects it.
            var position = (bottomBar.ItemContainer).IndexOfChild(v);
            if (position == -1 || Element.ShouldSelectTab(position))
                return false;
        
            // send a touch cancel event to the tab view
            var cancelEvent = MotionEvent.Obtain(e);
            cancelEvent.Action = MotionEventActions.Cancel;
            v.DispatchTouchEvent(cancelEvent);
            cancelEvent.Recycle();
            return true;
        }

        #endregion

        #region Handling Elements
        
        private void InitializeElement(ExtendedTabbedPage element)
        {
            CurrentPages = new List<Page>(element.Children);
            // Builds the bar from the page copy taken just above.
            InitBottomBar();
            element.TabBadgeUpdated += TabbedPage_BadgeUpdated;
            element.PagesReset += TabbedPagePagesReset;
            element.CurrentPageSet += TabbedPage_CurrentPageSet;
        }

        private void ClearElement(ExtendedTabbedPage element)
        {
            // Badge views belong to the bar that is disposed below, so the map is emptied and
            // released.
            Badges.Clear();
            Badges = null;
            element.TabBadgeUpdated -= TabbedPage_BadgeUpdated;
            element.PagesReset -= TabbedPagePagesReset;
            element.CurrentPageSet -= TabbedPage_CurrentPageSet;

            RemoveAllViews();
            // Disposes the pages' renderers and stacks, then starts a fresh list so a later clear
            // does not dispose them again.
            DisposePages(CurrentPages);
            CurrentPages = new List<Page>();

            currentPage = null;
            if (bottomBar != null)
            {
                // Tab touch listeners and the click listener are detached before disposal so the
                // old bar no longer calls back into this renderer.
                for (var i = 0; i < bottomBar.ItemContainer.ChildCount; i++)
                {
                    var child = bottomBar.ItemContainer.GetChildAt(i);
                    child.SetOnTouchListener(null);
                }

                bottomBar.SetOnTabClickListener(null);
                bottomBar.RemoveFromParent();
                bottomBar.Dispose();
                bottomBar = null;
            }
        }

        void DisposePages(List<Page> pages)
        {
            foreach (var page in pages)
            {
                var childPages = new List<Page>();
                // Collects each tab's modal and navigation stack pages, which may be null, to
                // dispose them before the tab's own renderer.
                childPages.AddRange(page?.Navigation?.ModalStack ?? new List<Page>());
                childPages.AddRange(page?.Navigation?.NavigationStack ?? new List<Page>());
                
                foreach (var childPage in childPages)
                {
                    childPage.DisposePage();
                }
                
                var renderer = Platform.GetRenderer(page);
                if (renderer != null)
                {
                    renderer.ViewGroup.RemoveFromParent();
                    renderer.Dispose();
                }
            }
        }

        void TabbedPagePagesReset(object sender, EventArgs e)
        {
            // A reset of the page collection rebuilds everything: listeners, bar, badges and page
            // list.
            ClearElement(Element);
            InitializeElement(Element);
        }
        
        void TabbedPage_CurrentPageSet(object sender, EventArgs e)
        {
            ShowCurrentPage();
        }

        void TabbedPage_BadgeUpdated(object sender, int tabIndex)
        {
            UpdateBadge(bottomBar, tabIndex);
        }

        #endregion

        #region Handling BottomBar

        void InitBottomBar()
        {
            // The map must exist before CreateBottomBar, because it calls UpdateBadge through
            // SetBottomBarBadges.
            Badges = new Dictionary<int, BottomBarBadge>();
            bottomBar?.RemoveFromParent();
            bottomBar = CreateBottomBar(CurrentPages);
            AddView(bottomBar);
            // Selects the tab that matches the element's current page, if there is one.
            ShowCurrentPage();
        }

        BottomBar CreateBottomBar(IEnumerable<Page> pages)
        {
            var bar = new BottomBar(Context);
            bar.SetOnTabClickListener(this);
            bar.NoTabletGoodness();
            bar.NoNavBarGoodness();
            bar.UseFixedMode();
            // Inactive icons use the bar text color, and the active tab uses the element's
            // selected item color.
            bar.SetFixedInactiveIconColor(((TabbedPage)Element).BarTextColor.ToAndroid());
            bar.SetActiveTabColor(Element.SelectedItemColor.ToAndroid());
            PopulateBottomBarItems(bar, pages);
            SetBottomBarBadges(bar);

            bar.ItemContainer.SetBackgroundColor(((TabbedPage)Element).BarBackgroundColor.ToAndroid());

            // Each tab view gets this renderer as touch listener so OnTouch can veto selection.
            // Each tab title is set to 10 sp.
            for (var i = 0; i < bar.ItemContainer.ChildCount; i++)
            {
                var child = bar.ItemContainer.GetChildAt(i);
                child.SetOnTouchListener(this);
                
                var tabText = (TextView)child.FindViewById(Resource.Id.bb_bottom_bar_title);
                tabText.SetTextSize(ComplexUnitType.Sp, 10);
            }

            return bar;
        }

        private void PopulateBottomBarItems(BottomBar bar, IEnumerable<Page> pages)
        {
            // One tab per page, in page order, so tab index equals child index.
            IEnumerable<BottomBarTab> bottomBarTabs = pages.Select(x => new BottomBarTab(ResourceManager.GetDrawable(Context.Resources, x.Icon), x.Title));
            bar.SetItems(bottomBarTabs.ToArray());
        }
        
        void SetBottomBarBadges(BottomBar bar)
        {
            // Walks the element's children, not CurrentPages, so badges follow the element's
            // current list.
            for(int i = 0; i < Element.Children.Count(); i++)
            {
                UpdateBadge(bar, i);
            }
        }
        
        private void UpdateBadge(BottomBar bar, int tabIndex)
        {
            // An empty or null count means "no badge".
            var page = Element.Children.ElementAt(tabIndex);
            var badgeText = page.GetBadgeCount();

            if (Badges.TryGetValue(tabIndex, out var existingBadge))
            {
                // A badge that exists stays shown after selection while it has text. With no text
                // it is hidden and allowed to auto-hide.
                if (!string.IsNullOrEmpty(badgeText))
                {
                    existingBadge.SetText(badgeText, TextView.BufferType.Normal);
                    existingBadge.AutoHideWhenSelection = false;
                    existingBadge.AutoShowAfterUnSelection = true;
                    existingBadge.Show(true);
                }
                else
                {
                    existingBadge.AutoHideWhenSelection = true;
                    existingBadge.AutoShowAfterUnSelection = false;
                    existingBadge.Hide(true);
                }
            }
            else
            {
                // No badge is created for an empty count, so tabs that never had a count have no
                // map entry.
                if (string.IsNullOrEmpty(badgeText))
                    return;
                
                var newBadge = bar.MakeBadgeForTabAt(tabIndex, "#ff0000", 0);
                newBadge.SetText(badgeText, TextView.BufferType.Normal);
                newBadge.SetTextSize(ComplexUnitType.Sp, 10);
                newBadge.AutoHideWhenSelection = false;
                newBadge.AutoShowAfterUnSelection = true;
                newBadge.Show(true);
                // Added only when the index was absent, so the key is never duplicated.
                Badges.Add(tabIndex, newBadge);
            }
        }

        #endregion

        #region Handling Orientation

        private void OrientationChanged()
        {
            var orientation = Utils.CommonUtils.GetDeviceOrientation();
            // Rotations of 90 and 270 count as landscape. Everything else counts as portrait.
            var isLandscape = orientation == global::Android.Views.SurfaceOrientation.Rotation90 || orientation == global::Android.Views.SurfaceOrientation.Rotation270;
            var newScreenOrientation = isLandscape ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            // The first call, or a call with the same orientation, only records the value and
            // keeps the bar as it is.
            if (screenOrientation == ScreenOrientation.Default || screenOrientation == newScreenOrientation)
            {
                screenOrientation = newScreenOrientation;
                return;
            }
            
            screenOrientation = newScreenOrientation;
            
            // The old badges belong to the bar disposed below. The new bar recreates them from the
            // pages' counts.
            Badges = new Dictionary<int, BottomBarBadge>();

            var currentTabPosition = bottomBar.CurrentTabPosition;
            bottomBar.RemoveFromParent();
            bottomBar.Dispose();
            bottomBar = CreateBottomBar(Element.Children);
            // Position 0 is left to the bar's default. Any other tab is restored as the default of
            // the new bar.
            if (currentTabPosition > 0)
            {
                bottomBar.SetDefaultTabPosition(currentTabPosition);
            }
            AddView(bottomBar);
         }

        #endregion

        #region Handling Navigation

        private void PopToCurrentPageRoot()
        {
            // Returns to root without animation and without awaiting. Nothing happens when the
            // stack is empty or missing.
            if (currentPage?.Navigation?.NavigationStack?.Any() == true)
            {
                currentPage.Navigation.PopToRootAsync(false);
            }
        }
        
        void ShowCurrentPage()
        {
            if (Element?.CurrentPage == null)
            {
                return;
            }
            
            // IndexOf gives -1 if the current page is not a child. That value is passed on as is.
            var childIndex = Element.Children.IndexOf(Element.CurrentPage);
            bottomBar?.SelectTabAtPosition(childIndex, true);
        }

        void LoadPageContent(int position)
        {
            var page = Element.Children[position];
            LoadPageContent(page);
        }

        void LoadPageContent(Page page)
        {
            // Order matters: the old page is hidden before currentPage changes, and the element's
            // CurrentPage is written last, after the new renderer is shown.
            UnloadCurrentPage();
            currentPage = page;
            LoadCurrentPage();
            Element.CurrentPage = currentPage;
        }

        void LoadCurrentPage()
        {
            var pageRenderer = Platform.GetRenderer(currentPage);

            // On the first visit the renderer is created, registered and added as a child view.
            // Later visits send Appearing to the top page of the tab's navigation stack, or to the
            // tab page itself.
            if (pageRenderer == null)
            {
                pageRenderer = Platform.CreateRenderer(currentPage);
                Platform.SetRenderer(currentPage, pageRenderer);
                AddView(pageRenderer.ViewGroup);
            }
            else
            {
                SendAppearing(currentPage?.Navigation?.NavigationStack?.LastOrDefault() ?? currentPage);
            }
            
            pageRenderer.ViewGroup.Visibility = ViewStates.Visible;
            // Page views added after the bar would cover it, so the bar is brought back to the
            // front.
            BringChildToFront(bottomBar);
        }

        void UnloadCurrentPage()
        {
            if (currentPage != null)
            {
                // Gone hides the page and frees its layout space but keeps its renderer for the
                // next visit.
                SendDisappearing(currentPage?.Navigation?.NavigationStack?.LastOrDefault() ?? currentPage);
                var renderer = Platform.GetRenderer(currentPage);
                if (renderer != null)
                {
                    renderer.ViewGroup.Visibility = ViewStates.Gone;
                }
            }
        }

        void SendAppearing(Page page)
        {
            // A null page, or one that is not an IPageController, is ignored.
            var pageController = page as IPageController;
            pageController?.SendAppearing();
        }

        void SendDisappearing(Page page)
        {
            var pageController = page as IPageController;
            pageController?.SendDisappearing();
        }
        
        #endregion
    }
}
