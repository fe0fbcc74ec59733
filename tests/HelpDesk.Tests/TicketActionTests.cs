/*
 * Process runs a TicketAction against Serve's loopback listener. It returns whether
 * ProcessSucceeded or ProcessFailed fired, any server error and the posted command. The test
 * checks that a new ticket goes out as SubmitTicketMobile with the action's GUID and with the
 * reporter e-mail and region from Settings, and that an error result fails the action.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using CalbedexID.ClientLib.RPC;
using FM.Database;
using FM.PreventiveMaintenance.Caching;
using FM.Service;
using Xunit;

namespace HelpDesk.Tests
{
	[Collection("SERVICE_BASE_URL")]
	public class TicketActionTests
	{
		static async Task<(bool sent, BaseClient.ServerException error, XElement command)> Process(TicketAction action, string reply)
		{
			var served = RpcClientTests.Serve(reply);
			var outcome = new TaskCompletionSource<(bool, BaseClient.ServerException)>();
			action.ProcessSucceeded += (s, e) => outcome.TrySetResult((true, null));
			// A failure that is not a ServerException comes through as a null error.
			action.ProcessFailed += (s, e) => outcome.TrySetResult((false, e as BaseClient.ServerException));
			action.Process();
			var (sent, error) = await outcome.Task;
			return (sent, error, await served);
		}

		[Fact]
		public async Task NewTicketIsSubmittedWithTheReporterAndAFailureIsReported()
		{
			Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
			Xamarin.Forms.DependencyService.Register<Common.DependencyServices.IAppUtils, Common.Droid.DependencyServices.AppUtils_Android>();
			// Set before the action is built; Serve's SERVICE_BASE_URL still sends the request to
			// the listener whatever host this endpoint names.
			WS.IsHelpDesk = true;
			WS.EndPoint = "https://acme.example/service/Preventivemaintenance/MobilePMService.aspx";
			Settings.UserEmail = "reporter@example.com";
			Settings.RegionMasterId = 3;
			var action = new TicketAction(new TicketMobile { Description = "Leak", TopicMasterID = 4 }, TicketMobileAction.Create);

			var (sent, _, command) = await Process(action, "<Response Result=\"OK\"><Value>true</Value></Response>");
			Assert.True(sent);
			Assert.Equal("SubmitTicketMobile", (string)command.Attribute("Name"));
			var request = command.Element("request");
			Assert.Equal(action.ObjectGuid, (string)request.Element("GUID"));
			Assert.Equal("reporter@example.com", (string)request.Element("UserEmail"));
			Assert.Equal("3", (string)request.Element("RegionMasterID"));
			Assert.Equal("Leak", (string)request.Element("Description"));

			// The same action is processed again with a new listener, which this time answers with
			// an error result.
			var (failedSent, error, _) = await Process(action, "<Response Result=\"InvalidUserInput\" Message=\"Unknown topic\" />");
			Assert.False(failedSent);
			Assert.Equal("InvalidUserInput", error.ResultCode);
		}
	}
}
