/*
 * Drives the ticket editor through Send. Each call either reports the names of the missing fields
 * through MissingFieldsHandler or, once all are filled, raises SendHandler and fills TicketMobile
 * from the building, topic and room. Both handlers are attached before the first Send, so every
 * outcome lands in missing or sent.
 */
using System.Collections.Generic;
using FM.Common.Caching;
using FM.Common.ViewModels;
using FM.Service;
using Xamarin.Forms;
using Xunit;

namespace HelpDesk.Tests
{
	public class EditTicketViewModelTests
	{
		[Fact]
		public void TicketWithoutTopicDescriptionOrRequiredRoomIsNotSent()
		{
			Forms.Init(new Android.App.Activity(), null);
			var viewModel = new EditTicketViewModel(new Building { MasterID = 12, ContainsRooms = true });
			List<string> missing = null;
			var sent = 0;
			viewModel.MissingFieldsHandler += (s, fields) => missing = fields;
			viewModel.SendHandler += (s, e) => sent++;

			viewModel.Send();
			Assert.Equal(new[] { "Topic" }, missing);

			viewModel.Topic = new TopicMobile { MasterId = 4, RoomRequired = true };
			viewModel.Description = "Leak under the sink";
			viewModel.Send();
			Assert.Equal(new[] { "Room" }, missing);

			// A description of only whitespace blocks sending even though the topic and the
			// required room are both set.
			viewModel.Description = " ";
			viewModel.Room = new RoomMobile { MasterID = 30 };
			viewModel.Send();
			Assert.Equal(0, sent);

			viewModel.Description = "Leak under the sink";
			viewModel.Send();
			Assert.Equal(1, sent);
			Assert.Equal(12, viewModel.TicketMobile.ObjectMasterID);
			Assert.Equal((int)CyvaNixObjectTypeEnum.Building, viewModel.TicketMobile.CyvaNixObjectType);
			Assert.Equal(4, viewModel.TicketMobile.TopicMasterID);
			Assert.Equal(30, viewModel.TicketMobile.RelatedRoomMasterID);
		}
	}
}
