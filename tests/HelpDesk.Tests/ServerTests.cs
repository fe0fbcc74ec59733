/*
 * ServerFixture starts the HelpDesk server once per test class on a port chosen at start and
 * exposes its URL and Store, and each ServerTests instance points SERVICE_BASE_URL at it. Call
 * wraps the clients' callback-style Begin methods as tasks. This lets the tests await the login
 * chain from account to region to customer data, error results, a download into the data cache and
 * ticket submission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using CalbedexID.ClientLib.RPC;
using FM.Service;
using HelpDesk.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace HelpDesk.Tests
{
	/// <summary>The replacement server with its seed, on a free loopback port.</summary>
	public sealed class ServerFixture : IDisposable
	{
		/// <summary>
		/// Port 0 makes the server take a free port, so the real address is read from App.Urls
		/// after the start.
		/// </summary>
		public readonly WebApplication App = Program.Create(new[] { "--port", "0" });
		public readonly string Url;

		public ServerFixture()
		{
			// Blocks because a constructor cannot await; xUnit builds the fixture once and
			// disposes it after the class's tests.
			App.StartAsync().GetAwaiter().GetResult();
			Url = App.Urls.First();
		}

		public Store Store => App.Services.GetRequiredService<Store>();

		public void Dispose() => App.StopAsync().GetAwaiter().GetResult();
	}

	/// <summary>The app's service clients against the replacement server, reached through SERVICE_BASE_URL.</summary>
	[Collection("SERVICE_BASE_URL")]
	public class ServerTests : IClassFixture<ServerFixture>
	{
		const string RequestInfo = "<RequestInfo Authentication=\"IdAuth:\" Commit=\"true\" ClientSoftwareName=\"HelpDesk app\" ClientSoftwareVersion=\"1.0\" MobilePlatform=\"android\"/>";
		const string AcmeService = "https://acme.service.example/acme/service/Preventivemaintenance/MobilePMService.aspx";

		readonly ServerFixture server;

		public ServerTests(ServerFixture server)
		{
			this.server = server;
			// Set for every test, since another test class in the collection may have pointed the
			// variable elsewhere.
			Environment.SetEnvironmentVariable("SERVICE_BASE_URL", server.Url);
		}

		static MobilePMServiceClient Service(string url = AcmeService) => new MobilePMServiceClient(RequestInfo, url);

		/// <summary>Runs a Begin* call and hands over its result, or throws what reached its error handler.</summary>
		static Task<T> Call<T>(Action<Action<Exception, XElement>, Action<T>> begin)
		{
			var result = new TaskCompletionSource<T>();
			// TrySet ignores a second callback instead of throwing.
			begin((e, x) => result.TrySetException(e), r => result.TrySetResult(r));
			return result.Task;
		}

		/// <summary>
		/// Builds a room ticket with one photo and one layer-field value, so the storage of both
		/// can be checked.
		/// </summary>
		static TicketMobile RoomTicket(int roomMasterId, string description) => new TicketMobile
		{
			GUID = Guid.NewGuid().ToString(),
			ObjectMasterID = roomMasterId,
			CyvaNixObjectType = (int)CyvaNixObjectTypeEnum.Room,
			RelatedRoomMasterID = roomMasterId,
			HDStatus = HelpDeskStatusEnum.New,
			TopicMasterID = 2,
			Description = description,
			UserEmail = "reporter@acme.example",
			RegionMasterID = 1,
			Photos = new List<MobilePhoto> { new MobilePhoto { Data = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 } } },
			LayerData = new List<LayerFieldInstanceMobile> { new LayerFieldInstanceMobile { LayerFieldMasterID = 701, LayerFieldValueMasterID = 7013, Value = "High" } },
		};

		[Fact]
		public async Task AFileNotYetCachedIsDownloadedAndItsBytesRead()
		{
			// A new cache folder for each run ensures the file is not cached yet, so GetOrDownload
			// has to fetch it.
			Common.Droid.Utils.CommonUtils.CachePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "helpdesk-cache-" + Guid.NewGuid());
			Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
			var cache = new Common.Caching.DataCache("DataCache");
			var url = server.Url + "/1/0/0.png";
			var file = await cache.GetOrDownload(url);
			Assert.Equal(cache.Get(url), file.GetBytes());
		}

		[Fact]
		public async Task LoginGoesFromTheAccountToItsRegionAndCustomerData()
		{
			var account = await Call<Account>((error, ok) => new AccountService().BeginGetAccountInformation("acme", error, ok));
			// Without ContainsService set to true, the service path lies under the account's base
			// URL plus "/service".
			Assert.DoesNotContain(account.Settings, s => s.Key == "ContainsService" && s.Value == "true");
			var service = Service(account.BaseUrl + "/service/Preventivemaintenance/MobilePMService.aspx");

			var region = await Call<int>((error, ok) => service.BeginGetRegionIdFromHelpDeskId("North", error, ok));
			var data = await Call<CustomerData>((error, ok) => service.BeginGetCustomerData3(region, error, ok));

			Assert.Equal(2, region);
			Assert.True(data.HasHelpdesk && data.RequireName && data.RequirePhoneNumber);
			Assert.Equal("Acme North Desk", data.ServiceCenterName);
		}

		[Fact]
		public async Task InvalidCustomerNamesFailOrHaveNoHelpDesk()
		{
			// Call turns the error callback into a faulted task, which ThrowsAsync awaits.
			var unknown = await Assert.ThrowsAsync<BaseClient.ServerException>(() => Call<Account>((error, ok) => new AccountService().BeginGetAccountInformation("nobody", error, ok)));
			Assert.Equal("InvalidUserInput", unknown.ResultCode);
			var wrongDesk = await Assert.ThrowsAsync<BaseClient.ServerException>(() => Call<int>((error, ok) => Service().BeginGetRegionIdFromHelpDeskId("south", error, ok)));
			Assert.Equal("'south' is not a valid helpdesk id", wrongDesk.Message);

			// This account's service lies under its base URL without "/service"; its only region has no help desk.
			var account = await Call<Account>((error, ok) => new AccountService().BeginGetAccountInformation("globex", error, ok));
			Assert.Contains(account.Settings, s => s.Key == "ContainsService" && s.Value == "true");
			var service = Service(account.BaseUrl + "/Preventivemaintenance/MobilePMService.aspx");
			// An empty help-desk id still yields a region for this account.
			var region = await Call<int>((error, ok) => service.BeginGetRegionIdFromHelpDeskId("", error, ok));
			Assert.False((await Call<CustomerData>((error, ok) => service.BeginGetCustomerData3(region, error, ok))).HasHelpdesk);
		}

		[Fact]
		public async Task SentTicketIsStoredOnceWithItsPhotosAndHeadsTheRoomHistory()
		{
			var ticket = RoomTicket(105, "Draught from the window " + Guid.NewGuid());
			Assert.True(await Call<bool>((error, ok) => Service().BeginSubmitTicketMobile(ticket, error, ok)));
			// Sending the same GUID twice succeeds both times yet stores one ticket, as the
			// Assert.Single below checks.
			Assert.True(await Call<bool>((error, ok) => Service().BeginSubmitTicketMobile(ticket, error, ok)));

			// The ticket just sent must head the room's history.
			var history = (await Service().GetObjectHistoryAndDataAsync(105, (int)CyvaNixObjectTypeEnum.Room)).HistoryItems;
			Assert.Equal(ticket.Description, history[0].Description);
			// The ticket gives its topic only by master ID 2, and the history reports that topic
			// by name.
			Assert.Equal("Indoor climate", history[0].Topic);
			var stored = Assert.Single(server.Store.Tickets("acme"), t => t.Ticket.GUID == ticket.GUID).Ticket;
			Assert.Equal(ticket.Photos[0].Data, stored.Photos[0].Data);
			// The ticket did not set RelatedBuildingMasterID, so the stored value comes from the
			// server's seed data for room 105.
			Assert.Equal((1, 105), (stored.RelatedBuildingMasterID, stored.RelatedRoomMasterID));
		}
	}
}
