/*
 * View model for a swipeable image gallery built from a list of GalleryItem objects, an initially
 * selected URL, a page style and a close style. Setting CurrentPosition refreshes the "n of m"
 * indicator and caption, and setting PageStyle or CloseStyle recomputes the colors and close icon.
 * While any item reports it is zoomed, paging is disabled; it is re-enabled when that same item
 * zooms out. DisposeViewModel must be called to drop the MessagingCenter subscription made in the
 * constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using Common.DependencyServices;

namespace Common.ViewModels
{
	public class GalleryViewModel : ViewModelBase
	{
		public GalleryItem CurrentItem 
		{
			get 
			{ 
				// Indexes Images directly, so the list must not be empty and the position must be
				// in range.
				return Images[CurrentPosition];
			}
		}

		ObservableCollection<GalleryItem> _Images;
		public ObservableCollection<GalleryItem> Images
		{
			get { return _Images; }
			set
			{
				_Images = value;
				OnPropertyChanged("Images");
			}
		}

		int _CurrentPosition;
		public int CurrentPosition
		{
			get { return _CurrentPosition; }
			set
			{
				_CurrentPosition = value;
				OnPropertyChanged("CurrentPosition");
				// Each position change updates the indicator text and the caption shown for the
				// new item.
				UpdatePageIndicator();
			}
		}

		bool _ShowPageIndicator;
		public bool ShowPageIndicator
		{
			get { return _ShowPageIndicator; }
			set
			{
				_ShowPageIndicator = value;
				OnPropertyChanged("ShowPageIndicator");
			}
		}

		string _PageIndicator;
		public string PageIndicator
		{
			get { return _PageIndicator; }
			set
			{
				_PageIndicator = value;
				OnPropertyChanged("PageIndicator");
			}
		}

		string _Caption;
		public string Caption
		{
			get { return _Caption; }
			set
			{
				_Caption = value; 
				OnPropertyChanged("Caption");
			}
		}

		private bool _IsCaptionVisible;
		public bool IsCaptionVisible
		{
			get { return _IsCaptionVisible; }
			set
			{
				_IsCaptionVisible = value; 
				OnPropertyChanged("IsCaptionVisible");
			}
		}

		Color _OverlayBackgroundColor;
		public Color OverlayBackgroundColor
		{
			get { return _OverlayBackgroundColor; }
			set
			{
				_OverlayBackgroundColor = value;
				OnPropertyChanged("OverlayBackgroundColor");
			}
		}

		Color _PageBackgroundColor;
		public Color PageBackgroundColor
		{
			get { return _PageBackgroundColor; }
			set
			{
				_PageBackgroundColor = value;
				OnPropertyChanged("PageBackgroundColor");
			}
		}

		PageStyle _PageStyle = PageStyle.Dark;
		public PageStyle PageStyle
		{
			get { return _PageStyle; }
			set
			{
				_PageStyle = value;
				OnPropertyChanged("PageStyle");
				UpdatePageStyle();
			}
		}

		Color _OverlayTextColor;
		public Color OverlayTextColor
		{
			get { return _OverlayTextColor; }
			set
			{
				_OverlayTextColor = value;
				OnPropertyChanged("OverlayTextColor");
			}
		}

		string _CloseButtonSource;
		public string CloseButtonSource
		{
			get { return _CloseButtonSource; }
			set
			{
				_CloseButtonSource = value;
				OnPropertyChanged("CloseButtonSource");
			}
		}

		CloseStyle _CloseStyle;
		public CloseStyle CloseStyle
		{
			get { return _CloseStyle; }
			set
			{
				_CloseStyle = value;
				OnPropertyChanged("CloseStyle");
				UpdatePageStyle();
			}
		}

		private bool _IsScollEnabled = true;
		public bool IsScollEnabled
		{
			get { return _IsScollEnabled; }
			set
			{
				_IsScollEnabled = value; 
				OnPropertyChanged("IsScollEnabled");
			}
		}

		/// <summary>
		/// The images list must contain at least one item, because setting CurrentPosition reads
		/// the item at that position.
		/// </summary>
		public GalleryViewModel(string selectedImageURL, List<GalleryItem> images, PageStyle pageStyle, CloseStyle closeStyle)
		{
			PageStyle = pageStyle;
			CloseStyle = closeStyle;

			// The page style is pushed into every item so each spinner color matches the gallery
			// background.
			images.ForEach(x => x.PageStyle = pageStyle);
			// The indicator is shown only for 10 images or fewer; 11 or more hides it.
			ShowPageIndicator = images.Count <= 10;
			Images = new ObservableCollection<GalleryItem>(images);
			// Images must be assigned before this, because the CurrentPosition setter reads
			// Images.
			CurrentPosition = GetImagePosition(selectedImageURL);

			UpdatePageStyle();
			UpdatePageIndicator();

			// Listens for zoom broadcasts from any GalleryItem; DisposeViewModel removes the
			// subscription.
			MessagingCenter.Subscribe<GalleryItem>(this, GalleryItem.IsZoomedTag, GalleryItemZoomUpdated);
		}

		public override void DisposeViewModel()
		{
			MessagingCenter.Unsubscribe<GalleryItem>(this, GalleryItem.IsZoomedTag);
		}

		private string zoomedItemGuid;
		/// <summary>
		/// A zoom from any item records its GUID and locks swiping; a zoom-out re-enables swiping
		/// only when it comes from the recorded item, so another item's zoom-out cannot unlock it.
		/// </summary>
		private void GalleryItemZoomUpdated(GalleryItem item)
		{
			if(item.IsZoomed) 
			{
				// disable pager swipe
				zoomedItemGuid = item.GUID;
				IsScollEnabled = false;
			}
			else if(item.GUID == zoomedItemGuid)
			{
				// item was zoomed in before, so enable swipe
				zoomedItemGuid = null;
				IsScollEnabled = true;
			}
		}

		/// <summary>
		/// Compares URLs case-insensitively, so for ["a.jpg", "B.JPG"] the URL "b.jpg" gives 1. An
		/// unmatched URL falls back to the first image.
		/// </summary>
		public int GetImagePosition(string imageURL)
		{
			for (int i = 0; i < _Images.Count; i++)
			{
				if (_Images[i].ImageURL.Equals(imageURL, System.StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return 0;
		}

		void UpdatePageIndicator()
		{
			// Shows a one-based position; position 2 of 5 images reads "3 of 5".
			PageIndicator = string.Format(L.T("{0} of {1}"), CurrentPosition + 1, Images.Count);
			
			// The caption is hidden when the current item's caption is empty or whitespace.
			var currentItem = Images[CurrentPosition];
			IsCaptionVisible = !string.IsNullOrWhiteSpace(currentItem.Caption);
			Caption = currentItem.Caption;
		}

		void UpdatePageStyle()
		{
			// Any style other than Light or Dark leaves the previous colors and icon in place.
			switch(PageStyle)
			{
				case PageStyle.Light:
					PageBackgroundColor = Color.White;
					// The components are in the 0 to 1 range, so this is white at 95 percent
					// opacity.
					OverlayBackgroundColor = Color.FromRgba(1, 1, 1, 0.95);
					OverlayTextColor = Color.Gray;
					// The X close style uses the close icon; any other close style uses the back
					// icon.
					CloseButtonSource = CloseStyle == CloseStyle.X ? "CloseBlack.png" : "BackBlack";
					break;
				case PageStyle.Dark:
					PageBackgroundColor = Color.Black;
					OverlayBackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
					OverlayTextColor = Color.White;
					CloseButtonSource = CloseStyle == CloseStyle.X ? "CloseWhite.png" : "BackWhite";
					break;
			}
		}
	}
}
