/*
 * A popup with a title, the main content given by a subclass and a row of buttons, in a white
 * rounded box that scrolls when the content is higher than the screen.
 */
using System.Collections.Generic;
using Common.Controls;
using Common.Utilities;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	public class CalbedexPopup : PopupPage
	{
		readonly Label titleLabel;
		readonly ContentView mainContentView;
		readonly StackLayout buttonStack;
		/// <summary>
		/// Kept beside buttonStack so the getter gives back the same list that was set. Changing
		/// that list afterwards does not change the buttons shown; only setting Buttons again does.
		/// </summary>
		List<PopupButton> buttons = new List<PopupButton>();

		protected ScrollView ScrollView { get; }

		public string TitleText
		{
			get { return titleLabel.Text; }
			set
			{
				titleLabel.Text = value;
				// An empty or null title hides the label, so no blank row takes space above the
				// content.
				titleLabel.IsVisible = !string.IsNullOrEmpty(value);
			}
		}

		public View MainContent
		{
			get { return mainContentView.Content; }
			set { mainContentView.Content = value; }
		}

		public List<PopupButton> Buttons
		{
			get { return buttons; }
			set
			{
				// A null list is taken as empty, so the getter never gives null and the row is
				// simply cleared.
				buttons = value ?? new List<PopupButton>();
				buttonStack.Children.Clear();
				foreach (var button in buttons)
				{
					// Primary buttons are green with bold white text; the rest show green text on
					// a clear background.
					buttonStack.Children.Add(new Button
					{
						Text = button.Title,
						Command = button.ClickedCommand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = button.IsPrimary ? CalbedexUtil.CalbedexGreenColor : Color.Transparent,
						TextColor = button.IsPrimary ? Color.White : CalbedexUtil.CalbedexGreenColor,
						FontAttributes = button.IsPrimary ? FontAttributes.Bold : FontAttributes.None
					});
				}
			}
		}

		public CalbedexPopup()
		{
			titleLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, IsVisible = false };
			mainContentView = new ContentView();
			buttonStack = new StackLayout { Orientation = StackOrientation.Horizontal };
			// The frame holds the title, the content and the buttons in one stack. Wrapping it in
			// a centred ScrollView lets content taller than the screen scroll.
			ScrollView = new ScrollView
			{
				VerticalOptions = LayoutOptions.Center,
				Content = new PopupFrame
				{
					DynamicSize = true,
					BackgroundColor = Color.White,
					Padding = 20,
					Content = new StackLayout { Spacing = 15, Children = { titleLabel, mainContentView, buttonStack } }
				}
			};
			Content = ScrollView;
		}
	}
}
