/*
 * Builds a black Android frame that stacks a full-size camera preview surface under a scrim
 * overlay, and forwards photo, flash and stop requests to that surface. All three constructors run
 * the same setup, so the preview and scrim exist before any size change or event arrives. Taking a
 * photo passes the screen-flash animation to the surface as its callback.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Java.Lang;
using Common.Droid.Controls;

namespace Common.Droid.CustomRenderers
{
    public class CameraPreview_Android : FrameLayout
    {

        public CameraPreviewSurface Preview;

        private CameraScrimView ScrimView;

        private View screenFlashView;

        public CameraPreview_Android(Context context) : base(context)
        {
            init();
        }

        public CameraPreview_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public CameraPreview_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Inflate(Context, Resource.Layout.camera_preview, this);
            SetBackgroundColor(Color.Black);
            var container = FindViewById<RelativeLayout>(Resource.Id.surface_container);
            Preview = new CameraPreviewSurface(Context);
            Preview.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            // Index 0 puts the preview behind any other children of the inflated container.
            container.AddView(Preview, 0);

            ScrimView = new CameraScrimView(Context);
            ScrimView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            // Added after inflation, so the scrim draws above the inflated layout.
            this.AddView(ScrimView);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Half the difference between the sides, using integer division; for example, 1080 by
            // 1920 gives 840 / 2 = 420.
            ScrimView.ScrimSize = Java.Lang.Math.Abs(w - h) / 2;
        }

        public void OnTakePhoto(object sender, EventArgs e)
        {
            Preview?.TakePicture(FlashScreen);
        }

        public void OnTurnFlashOnOff(object sender, EventArgs e)
        {
            Preview?.ToggleFlash();
        }

        public void Stop()
        {
            Preview?.stop();
        }

        // Animates a flash of the screen to provide affordance of a photo
        // being taken
        private void FlashScreen()
        {
            // The overlay is created once on first use and then reused; it is added last, so it
            // draws above the scrim.
            if (screenFlashView == null)
            {
                screenFlashView = new View(Context);
                screenFlashView.SetBackgroundColor(Color.Black);
                screenFlashView.Clickable = false; // Click and long click will pass through
                AddView(screenFlashView);
            }

            // Resetting to transparent makes every call start a full fade, even if an earlier one
            // is still running.
            screenFlashView.Alpha = 0f;
            screenFlashView.Animate()
                .Alpha(1f)
                .SetDuration(100)
                .WithEndAction(new Runnable(() =>
                {
                    // Runs only after the 100 ms fade-in ends, so one flash takes about 200 ms.
                    screenFlashView.Animate()
                        .Alpha(0f)
                        .SetDuration(100);
                }))
                .Start();
        }
    }
}
