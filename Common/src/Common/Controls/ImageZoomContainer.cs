/*
 * Makes the child of a ContentView zoomable by pinch and, once zoomed in, pannable. On iOS the
 * constructor returns before attaching any recognizer, so neither gesture is handled there. When a
 * pinch starts, the code records the base scale and anchors the content at its top-left corner.
 * Each pinch update then changes currentScale and shifts the translation toward the pinch point.
 * When the pinch ends, the translation is saved as the pan base, and panning is attached or
 * detached according to IsZoomed. Panning moves the content from that saved offset, clamped
 * against the device size.
 */
using System;
using Common.DependencyServices;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Common.Controls
{
	public class ImageZoomContainer : ContentView
	{
		#region Bindable Properties

		/// <summary>
		/// OneWayToSource pushes the zoom state out to the bound source. Each pinch update sets it
		/// to currentScale &gt; 1.
		/// </summary>
		public static readonly BindableProperty IsZoomedProperty = BindableProperty.Create(
			nameof(IsZoomed),
			typeof(bool),
			typeof(ImageZoomContainer),
			false,
			BindingMode.OneWayToSource
		);
		public bool IsZoomed
		{
			get => (bool)GetValue(IsZoomedProperty);
			set => SetValue(IsZoomedProperty, value);
		}

		/// <summary>
		/// Upper bound applied to currentScale on every pinch update; the default is 5.
		/// </summary>
		public static readonly BindableProperty MaximumScaleProperty = BindableProperty.Create(
			nameof(MaximumScale),
			typeof(double),
			typeof(ImageZoomContainer),
			5d
		);
		public double MaximumScale
		{
			get => (double)GetValue(MaximumScaleProperty);
			set => SetValue(MaximumScaleProperty, value);
		}

		/// <summary>
		/// Lower bound applied to currentScale on every pinch update. The default of 1 keeps the
		/// content from shrinking below its natural size.
		/// </summary>
		public static readonly BindableProperty MinimumScaleProperty = BindableProperty.Create(
			nameof(MinimumScale),
			typeof(double),
			typeof(ImageZoomContainer),
			1d
		);
		public double MinimumScale
		{
			get => (double)GetValue(MinimumScaleProperty);
			set => SetValue(MinimumScaleProperty, value);
		}
		#endregion

		/// <summary>
		/// Scale accumulated across pinch updates and applied to Content. startScale is
		/// Content.Scale captured when a pinch starts.
		/// </summary>
		double currentScale = 1;
		double startScale = 1;
		/// <summary>
		/// Translation saved at the end of the last pinch or pan. Pan totals and pinch shifts are
		/// applied relative to it.
		/// </summary>
		private double xOffset;
		private double yOffset;
		private Point scaleOrigin;
		/// <summary>
		/// Screen size from the app utility service, used as the viewport when clamping pan
		/// translation.
		/// </summary>
		private Size deviceSize;

		private readonly PanGestureRecognizer panGesture;
		/// <summary>
		/// Records whether panGesture is attached, so repeated toggles never add it twice or remove
		/// it when it is absent.
		/// </summary>
		private bool panGestureEnabled;
		
		private DateTime panGestureEnabledTime;
		/// <summary>
		/// Drops pan updates that arrive within 100 ms after the pan recognizer is attached at the
		/// end of a pinch.
		/// </summary>
		private bool isSafeToPan => (DateTime.Now - panGestureEnabledTime).TotalMilliseconds > 100;

		public ImageZoomContainer()
		{
			// Zoom not supported on iOS, yet
			if (Device.RuntimePlatform == Device.iOS) return;

			deviceSize = DependencyServiceFactory.AppUtils.GetDeviceDimensions();

			var pinchGesture = new PinchGestureRecognizer();
			pinchGesture.PinchUpdated += OnPinchUpdated;
			GestureRecognizers.Add(pinchGesture);
			
			// If we add the PanGestureRecognizer from Start,
			// it never gets detached, and thus interferes with the swipe gestures
			// to navigate amongst images.
			panGesture = new PanGestureRecognizer();
		}

		private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			switch (e.StatusType)
			{
				case GestureStatus.Running:

					if (!isSafeToPan)
						break;

					double newX = xOffset + e.TotalX;
					double newY = yOffset + e.TotalY;
					
					// Keeps the translation between 0 and minus the overhang of the scaled content
					// beyond the device. Example: width 400, scale 2 and device width 400 give the
					// range [-400, 0], so newX -500 becomes -400 and +30 becomes 0.
					Content.TranslationX = Math.Max(Math.Min(0, newX), -Math.Abs((Content.Width * currentScale) - deviceSize.Width));
					Content.TranslationY = Math.Max(Math.Min(0, newY), -Math.Abs((Content.Height * currentScale) - deviceSize.Height));
					
					break;

				// Both Start and Completed snapshot the translation, so each pan's TotalX/TotalY
				// is added to wherever the previous pan or pinch left the content.
				case GestureStatus.Started:
				case GestureStatus.Completed:
		
					xOffset = Content.TranslationX;
					yOffset = Content.TranslationY;
					break;

				case GestureStatus.Canceled:
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
		{
			switch (e.Status)
			{
				case GestureStatus.Started:

					ZoomStarted(e.ScaleOrigin);
					break;

				case GestureStatus.Running:
					
					ZoomInOut(scaleOrigin, startScale, e.Scale);
					break;

				case GestureStatus.Completed:
					
					ZoomCompleted();
					break;

				case GestureStatus.Canceled:
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		void ZoomStarted(Point scaleOriginPoint)
		{
			startScale = Content.Scale;
			// A top-left anchor makes scaling grow right and down, and ZoomInOut offsets that with
			// translation. Panning is detached for the length of the pinch.
			Content.AnchorX = 0;
			Content.AnchorY = 0;
			scaleOrigin = scaleOriginPoint;
			TogglePanGestureEnabled(false);
		}

		void ZoomInOut(Point scaleOriginPoint, double initialScale, double newScale)
		{
			// Adds the update's excess over 1, times the scale at pinch start. Example: startScale
			// 1, e.Scale 1.1 and currentScale 1 give 1.1, which is then clamped to [MinimumScale,
			// MaximumScale].
			currentScale += (newScale - 1) * initialScale;
			currentScale = Math.Min(MaximumScale, Math.Max(MinimumScale, currentScale));
			
			// Converts the pinch origin, a fraction of this view's size, into a fraction of the
			// content at its start scale, allowing for the saved offset.
			var relativeOriginX = (Content.X + xOffset) / Width;
			var actualWidth = Width / (Content.Width * initialScale);
			var originX = (scaleOriginPoint.X - relativeOriginX) * actualWidth;

			var relativeOriginY = (Content.Y + yOffset) / Height;
			var actualHeight = Height / (Content.Height * initialScale);
			var originY = (scaleOriginPoint.Y - relativeOriginY)*actualHeight;

			// Moves the content left and up by the origin's share of the size gained since the
			// pinch started.
			var targetX = xOffset - (originX * Content.Width) * (currentScale - initialScale);
			var targetY = yOffset - (originY * Content.Height) * (currentScale - initialScale);

			// Translation stays between 0 and minus the extra size added by scaling. Below scale 1
			// the lower bound is positive, so Clamp returns 0.
			Content.TranslationX = Clamp(targetX, -Content.Width * (currentScale - 1), 0);
			Content.TranslationY = Clamp(targetY, -Content.Height * (currentScale - 1), 0);

			Content.Scale = currentScale;
			
			IsZoomed = currentScale > 1;
		}

		void ZoomCompleted()
		{
			xOffset = Content.TranslationX;
			yOffset = Content.TranslationY;
			// Pan is attached only when the pinch leaves the content zoomed in.
			TogglePanGestureEnabled(IsZoomed);
		}

		void TogglePanGestureEnabled(bool isEnabled)
		{
			if (isEnabled && !panGestureEnabled)
			{
				panGestureEnabled = true;
				GestureRecognizers.Add(panGesture);
				panGesture.PanUpdated += OnPanUpdated;
				// Timestamp read by isSafeToPan.
				panGestureEnabledTime = DateTime.Now;
			}
			else if (!isEnabled && panGestureEnabled)
			{
				panGestureEnabled = false;
				panGesture.PanUpdated -= OnPanUpdated;
				GestureRecognizers.Remove(panGesture);
			}
		}

		/// <summary>
		/// Returns max when min exceeds max.
		/// </summary>
		static double Clamp(double self, double min, double max)
		{
			return Math.Min(max, Math.Max(self, min));
		}
	}
}
