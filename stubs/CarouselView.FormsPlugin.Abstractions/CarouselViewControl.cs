// Stand-in for the CarouselView.FormsPlugin package: its carousel, on the Xamarin.Forms CarouselView; the indicator settings are only kept.
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
	public class CarouselViewControl : Xamarin.Forms.CarouselView
	{
		public static readonly BindableProperty IsSwipingEnabledProperty = BindableProperty.Create(nameof(IsSwipingEnabled), typeof(bool), typeof(CarouselViewControl), true,
			propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).IsSwipeEnabled = (bool)newValue);

		public bool IsSwipingEnabled
		{
			get => (bool)GetValue(IsSwipingEnabledProperty);
			set => SetValue(IsSwipingEnabledProperty, value);
		}

		public bool ShowIndicators { get; set; }
		public Color IndicatorsTintColor { get; set; }
		public Color CurrentPageIndicatorTintColor { get; set; }
		public int InterPageSpacing { get; set; }
	}
}
