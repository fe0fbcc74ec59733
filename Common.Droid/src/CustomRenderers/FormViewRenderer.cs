/*
 * Hosts a Xamarin.Forms FormView on Android through a native FormView_Android that receives two
 * Container views, one for the header and one for the footer. The header and footer Forms elements
 * are drawn by platform renderers that are set as the containers' children. These renderers are
 * rebuilt whenever the HeaderElement or FooterElement property changes. The element gets a height
 * callback that measures the native view, so OnElementChanged must run before any measurement.
 * Disposal releases the native control first, then the header and footer renderers and their
 * containers.
 */
using System.ComponentModel;
using Android.Content;
using Common.Controls.Form;
using Common.Droid.CustomRenderers;
using Common.Droid.Controls.FormEntries;
using Xamarin.Forms.Platform.Android;
using Android.Runtime;
using Container = Common.Droid.Controls.FormEntries.Container;

namespace Common.Droid.CustomRenderers
{
    public class FormViewRenderer : ViewRenderer<FormView, FormView_Android>
    {
        /// <summary>
        /// Renderers for the current header and footer elements; each stays null while its element
        /// is null.
        /// </summary>
        IVisualElementRenderer HeaderRenderer, FooterRenderer;
        Container HeaderView;
        Container FooterView;

        FormView_Android NativeView;

        protected override void OnElementChanged(ElementChangedEventArgs<FormView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
                e.OldElement.GetNativeViewHeight = null;

            if (e.NewElement != null)
            {
                var oldNativeView = NativeView;
                if (oldNativeView != null)
                {
                    oldNativeView.OnDispose();
                    DisposeFooterHeader();
                }
                // The containers are created before UpdateHeader and UpdateFooter so the new
                // renderers can become their children, and before the native view, which takes
                // them in its constructor.
                HeaderView = new Container(Context);
                FooterView = new Container(Context);

                UpdateHeader();
                UpdateFooter();

                var templatedView = e.NewElement;

                // Lets the shared element ask for its native height. The callback measures
                // NativeView, which is only assigned two lines below, so it must not be called
                // before then.
                templatedView.GetNativeViewHeight = GetHeight;

				NativeView = new FormView_Android(Context, templatedView, HeaderView, FooterView);
				SetNativeControl(NativeView);
				oldNativeView?.Dispose();
			}


        }

        /// <summary>
        /// Converts both dp constraints to pixel measure specs before measuring and returns only
        /// the height in dp; an infinite constraint is measured as unspecified.
        /// </summary>
        private double GetHeight(double widthConstraint, double heightConstraint)
        {
            var height = GetDesiredSize(ToMeasureSpec(widthConstraint), ToMeasureSpec(heightConstraint)).Request.Height;
            return Context.FromPixels(height);
        }

        private int ToMeasureSpec(double constraint)
        {
            if (double.IsInfinity(constraint))
                return Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
            return Android.Views.View.MeasureSpec.MakeMeasureSpec((int)Context.ToPixels(constraint), Android.Views.MeasureSpecMode.AtMost);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The two property names are exclusive, so returning after the footer skips nothing.
            if (e.PropertyName == "FooterElement")
            {
                UpdateFooter();
                return;
            }
            if (e.PropertyName == "HeaderElement")
            {
                UpdateHeader();
            }
        }

        /// <summary>
        /// Passes the constraints straight through as measure specs and reports the measured pixel
        /// size. NativeView must already exist.
        /// </summary>
        public override Xamarin.Forms.SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            NativeView.Measure(widthConstraint, heightConstraint);
            return new Xamarin.Forms.SizeRequest(new Xamarin.Forms.Size(NativeView.MeasuredWidth, NativeView.MeasuredHeight));
        }

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			if (Element == null)
				return;

			int width = r - l;
			int height = b - t;

			// Width is forced to the laid-out width, while height may be anything up to the
			// available height, so the form can end up shorter than its slot.
			NativeView.Measure(Android.Views.View.MeasureSpec.MakeMeasureSpec(width, Android.Views.MeasureSpecMode.Exactly),
                Android.Views.View.MeasureSpec.MakeMeasureSpec(height, Android.Views.MeasureSpecMode.AtMost));

			NativeView.Layout(0, 0, width, height);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                // The native view releases its own resources before the header and footer
                // renderers it displays are torn down.
                Control?.OnDispose();
                DisposeFooterHeader();
			}

			base.Dispose(disposing);
		}

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
        void UpdateFooter()
        {
            // A null FooterElement is allowed and leaves no footer; a non-null value that is not a
            // VisualElement throws on this cast.
            var newFooter = (Xamarin.Forms.VisualElement)Element.FooterElement;

            // Any previous renderer is detached from its container and disposed first, so a new
            // footer always gets a freshly created renderer.
            if (FooterRenderer != null)
            {
                if (FooterView != null)
                    FooterView.Child = null;
                FooterRenderer.Dispose();
                FooterRenderer = null;
            }

            if (newFooter == null)
                return;
            if (FooterRenderer != null)
                FooterRenderer.SetElement(newFooter);
            else
            {
                FooterRenderer = Platform.CreateRenderer(newFooter);
                if (FooterView != null)
                    FooterView.Child = FooterRenderer;
            }

            // Registers the renderer with the element, so platform lookups for the footer find
            // this renderer.
            Platform.SetRenderer(newFooter, FooterRenderer);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
        void UpdateHeader()
        {
            // Follows the same steps as UpdateFooter: detach and dispose the old renderer, then
            // create, attach and register a new one.
            var newHeader = (Xamarin.Forms.VisualElement)Element.HeaderElement;

            if (HeaderRenderer != null)
            {
                if (HeaderView != null)
                    HeaderView.Child = null;
                HeaderRenderer.Dispose();
                HeaderRenderer = null;
            }

            if (newHeader == null)
                return;
            if (HeaderRenderer != null)
                HeaderRenderer.SetElement(newHeader);
            else
            {
                HeaderRenderer = Platform.CreateRenderer(newHeader);
                if (HeaderView != null)
                    HeaderView.Child = HeaderRenderer;
            }

            Platform.SetRenderer(newHeader, HeaderRenderer);
        }

        void DisposeFooterHeader()
        {
            // HeaderView is null before the first element is attached and after an earlier call,
            // so repeated disposal does nothing. FooterView is created and cleared together with
            // it.
            if (HeaderView == null)
                return;

            if (HeaderRenderer != null)
            {
                // Child views are removed from the renderer's view group before it is disposed.
                HeaderRenderer.ViewGroup.RemoveAllViews();
                HeaderRenderer.Dispose();
                HeaderRenderer = null;
            }
            if (FooterRenderer != null)
            {
                FooterRenderer.ViewGroup.RemoveAllViews();
                FooterRenderer.Dispose();
                FooterRenderer = null;
            }

            HeaderView.Dispose();
            HeaderView = null;
            FooterView.Dispose();
            FooterView = null;
        }
    }
}
