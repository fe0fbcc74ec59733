/*
 * Checks form entries and sections against a view model. Entries bind their value and visibility
 * both ways to properties named by string. FormView.UpdateItems swaps in a new section object only
 * where one with the same UID replaces the old one. The second test pushes a pull-to-refresh table
 * page into the started app and follows IsPullingToRefresh through the screen text. The
 * Xamarin.Forms collection keeps these tests from running in parallel with others that share the
 * Forms globals.
 */
using System.Collections.Generic;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.ViewModels;
using Common.Views;
using DeviceStandIn;
using Xamarin.Forms;
using Xunit;

namespace HelpDesk.Tests
{
	[Collection("Xamarin.Forms")]
	public class FormViewTests
	{
		/// <summary>
		/// Each setter raises OnPropertyChanged, so entries bound to these properties see changes
		/// made from code.
		/// </summary>
		class TicketForm : ViewModelBase
		{
			string description;
			public string Description { get => description; set { description = value; OnPropertyChanged(); } }

			bool topicSelected;
			public bool TopicSelected { get => topicSelected; set { topicSelected = value; OnPropertyChanged(); } }

			int? urgency;
			public int? Urgency { get => urgency; set { urgency = value; OnPropertyChanged(); } }
		}

		/// <summary>
		/// The picker shows the members in order, so High sits at index 1 although its value is 2.
		/// </summary>
		enum Urgency { Low = 1, High = 2 }

		/// <summary>A table page that can be pulled to refresh.</summary>
		class PulledPage : TablePage
		{
			public PulledPage(ViewModelBase model)
			{
				BindingContext = model;
				EnablePullToRefresh = true;
			}

			/// <summary>
			/// The page has no rows, because only its pull-to-refresh behaviour is tested.
			/// </summary>
			protected override List<FormSection> GetListItems() => new List<FormSection>();
		}

		public FormViewTests()
		{
			Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
		}

		[Fact]
		public void EntriesFollowTheirViewModelAndUpdateItemsReplacesOnlyTheSectionsThatChanged()
		{
			var ticket = new TicketForm { Description = "Leaking tap" };
			// The third argument names the property that controls visibility, and TopicSelected is
			// still false, so the entry starts hidden.
			var description = new TextMultiLineFormEntry(ticket, nameof(TicketForm.Description), nameof(TicketForm.TopicSelected));
			var general = new FormSection { Children = new List<FormEntry> { description } };
			var properties = new FormSection { UID = "properties", Children = new List<FormEntry> { new LabelFormEntry { Label = "Floor" } } };
			var form = new FormView { Items = new List<FormSection> { general, properties } };

			Assert.Equal("Leaking tap", description.Value);
			Assert.False(description.Visible);
			ticket.TopicSelected = true;
			Assert.True(description.Visible);
			description.Value = "Leaking tap in the kitchen";
			Assert.Equal("Leaking tap in the kitchen", ticket.Description);

			// A picker row shows the choice that its view model takes.
			var picker = new EnumFormEntry(ticket, nameof(TicketForm.Urgency), typeof(Urgency)).GetCell().FindByName<Picker>("ItemPicker");
			ticket.Urgency = (int)Urgency.High;
			Assert.Equal(1, picker.SelectedIndex);

			// A new layer-field section under the same UID takes the old one's place; the rest stay.
			var newProperties = new FormSection { UID = "properties", Children = new List<FormEntry> { new LabelFormEntry { Label = "Room" } } };
			// The test edits a copy, so form.Items still holds the old sections when UpdateItems
			// receives the new list.
			var sections = new List<FormSection>(form.Items);
			sections.Remove(properties);
			sections.Add(newProperties);
			form.UpdateItems(sections);
			Assert.Equal(new[] { general, newProperties }, form.Items);
			Assert.Same(description, general.Children[0]);
			Assert.Empty(properties.Children);
		}

		[Fact]
		public void PullingATablePageRunsItsRefreshCommandAndShowsItBusyUntilTheRefreshEnds()
		{
			StartTests.Start("reporter@example.com", "acme", true);
			var model = new ViewModelBase();
			var pulls = 0;
			// The command sets IsPullingToRefresh itself, as a refresh that is still running
			// would, so the page stays busy until the test clears the flag.
			model.PullToRefreshCommand = new Command(() => { pulls++; model.IsPullingToRefresh = true; });
			AndroidDevice.OnMain(() => Application.Current.MainPage.Navigation.PushModalAsync(new PulledPage(model)));
			StartTests.Run(StartTests.Device, "tap pull to refresh");
			Assert.Equal(1, pulls);
			Assert.Contains("(busy)", StartTests.Screen(StartTests.Device));
			// Clearing the flag on the main thread ends the refresh, and the screen goes back to
			// the pull prompt.
			AndroidDevice.OnMain(() => model.IsPullingToRefresh = false);
			Assert.Contains("pull to refresh", StartTests.Screen(StartTests.Device));
		}
	}
}
