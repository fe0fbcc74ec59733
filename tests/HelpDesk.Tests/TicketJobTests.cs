using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Utilities;
using DeviceStandIn;
using FM.PreventiveMaintenance.Caching;
using FM.Rooms.Caching;
using FM.Service;
using StbImageWriteSharp;
using Xunit;

namespace HelpDesk.Tests
{
	/// <summary>The reporter's jobs, typed on the device into the app that MainActivity started, against the replacement server.</summary>
	[Collection("Xamarin.Forms")]
	public class TicketJobTests : IClassFixture<ServerFixture>, IDisposable
	{
		readonly ServerFixture server;
		AndroidDevice device;

		public TicketJobTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>Starts the app on a fresh device and signs in to acme through the login page.</summary>
		void SignIn(string serviceUrl = null)
		{
			Environment.SetEnvironmentVariable("SERVICE_BASE_URL", serviceUrl ?? server.Url);
			StartTests.Start(null, null, true);
			Outbox<TicketAction>.Instance.DeleteAction(a => true);
			device = StartTests.Device;
			Do("type Customer = acme", "type Email = reporter@example.com", "tap Continue");
			Until("Contact");
		}

		void Do(params string[] commands) => StartTests.Run(device, commands);

		/// <summary>A job that ends offline leaves the network on for what runs next.</summary>
		public void Dispose() => AndroidDevice.SetOnline(true);

		/// <summary>The screen once it shows the text and nothing busy (ten seconds at most).</summary>
		string Until(string text)
		{
			for (var wait = 0; wait < 100 && (!StartTests.Screen(device).Contains(text) || StartTests.Screen(device).Contains("(busy)")); wait++)
				Thread.Sleep(100);
			var screen = StartTests.Screen(device);
			Assert.Contains(text, screen);
			return screen;
		}

		/// <summary>Moves the device to the head office until the map, once it follows the position, selects it.</summary>
		void MoveToTheHeadOffice()
		{
			for (var wait = 0; wait < 50 && !StartTests.Screen(device).Contains("Report in building"); wait++)
			{
				Do("position 55.70 12.60", "position 55.6761 12.5683");
				Thread.Sleep(200);
			}
			Until("Report in building");
		}

		/// <summary>From the main page, changes the user to acme's north desk (no QR button, no Info, no right to complain) and waits until the page has taken its settings.</summary>
		void ChangeToTheNorthDesk()
		{
			Do("tap User", "type Customer = acme/north", "type Name = Rita", "type Phone number = 12345678", "tap Continue");
			Until("Contact");
			for (var wait = 0; wait < 100 && StartTests.Screen(device).Contains("QR"); wait++)
				Thread.Sleep(100);
		}

		static string Qr(string code) => AccountAndBackgroundTests.QrImage(code);

		static string Photo()
		{
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
			using (var stream = File.Create(file))
				new ImageWriter().WriteJpg(new byte[64 * 48 * 3], 64, 48, ColorComponents.RedGreenBlue, stream, 90);
			return file;
		}

		/// <summary>The ticket the server stored with the description, once it has arrived (ten seconds at most).</summary>
		TicketMobile Stored(string description)
		{
			for (var wait = 0; wait < 100 && !server.Store.Tickets("acme").Any(t => t.Ticket.Description == description); wait++)
				Thread.Sleep(100);
			return server.Store.Tickets("acme").Select(t => t.Ticket).Single(t => t.Description == description);
		}

		[Fact]
		public void AScannedRoomOffersTheTopicsOfItsRoomType()
		{
			SignIn();
			Do("tap QR", "scan " + Qr("v2||acme||9||103||1||Toilet||Toilet"));
			var topics = Until("Toilet out of order");
			Assert.Contains("Cleaning", topics);
			Assert.DoesNotContain("Indoor climate", topics);
		}

		[Fact]
		public void ThePlaceIsPickedOnTheMapOrFromTheListNearestFirst()
		{
			SignIn();
			Do("tap Ticket");
			Until("View as list");
			// A position near the prime meridian is taken as well.
			Do("position 51.5 -0.05");
			AccountAndBackgroundTests.Until(() => LocationHelper.SavedPosition.Latitude == 51.5);
			MoveToTheHeadOffice();
			Do("tap View as list", "tap Lot");
			var lots = Until("Parking lot");
			Assert.True(lots.IndexOf("Courtyard") < lots.IndexOf("Parking lot"));
			Assert.Contains("0.1 km", lots);
			Do("tap Courtyard");
			Assert.DoesNotContain("Parking", Until("Snow clearing"));
		}

		[Fact]
		public void ATicketFromAMapTapInTheParkingLotCarriesTheTappedPosition()
		{
			SignIn();
			Do("tap Ticket", "position 55.6756 12.5698");
			// My location brings the map to the device; the tap (the map is "?") picks the place in its middle.
			for (var wait = 0; wait < 20 && !StartTests.Screen(device).Contains("Lot: Parking lot"); wait++)
			{
				Do("tap Location.png");
				Thread.Sleep(700);
				Do("tap ?");
			}
			// Moving about keeps the place that the user picked.
			Do("position 55.70 12.60", "position 55.6756 12.5698");
			Thread.Sleep(1000);
			Until("Lot: Parking lot");
			Do("tap Report on location");
			Assert.Contains("Parking", Until("Snow clearing"));
			Do("tap Parking", "type Description = A car blocks the gate", "tap Send");
			Until("The ticket has been sent");
			var ticket = Stored("A car blocks the gate");
			Assert.Equal(601, ticket.LotMasterID);
			Assert.Equal(55.6756, ticket.Latitude.Value, 4);
			Assert.Equal(12.5698, ticket.Longitude.Value, 4);
		}

		[Fact]
		public void ARoomIsRequiredForATopicThatNeedsOneAndTheTicketIsStoredOnceWithIt()
		{
			SignIn();
			Do("tap Ticket");
			MoveToTheHeadOffice();
			Do("tap Report in building", "tap Toilet out of order", "type Description = The toilet is blocked", "tap Urgency", "tap High");
			Thread.Sleep(300); // a form row takes one tap a quarter of a second
			Do("tap Send");
			Assert.Contains("Missing fields / The following fields are required:", Until("Room"));
			Do("tap OK", "tap Room");
			Until("0.03 Toilet");
			Do("tap 0.03 Toilet", "tap Send");
			Until("The ticket has been sent");
			var ticket = Stored("The toilet is blocked");
			Assert.Equal(103, ticket.RelatedRoomMasterID);
			// The urgency chosen before the room stays chosen.
			Assert.Equal(7013, ticket.LayerData.Single(d => d.LayerFieldMasterID == 701).LayerFieldValueMasterID);
		}

		[Fact]
		public void TheRoomsSeenOnlineArePickedOfflineAndTheTicketGoesOutWithItsRoomLater()
		{
			SignIn();
			Do("tap Ticket");
			MoveToTheHeadOffice();
			Do("tap Report in building", "tap Toilet out of order");
			Thread.Sleep(300); // a form row takes one tap a quarter of a second
			Do("tap Room");
			Until("0.01 Reception");

			// The next run starts offline with an empty room cache on the database that this run left.
			AndroidDevice.SetOnline(false);
			RoomReportCache.Instance = new RoomReportCache(AccountAndBackgroundTests.OfflineDatabase);
			StartTests.Relaunch();
			device = StartTests.Device;
			Do("tap Ticket", "tap Head Office", "tap Toilet out of order");
			Thread.Sleep(300);
			Do("tap Room", "tap 0.03 Toilet", "type Description = The mirror is broken", "tap Send", "tap Save for later");
			Until("The ticket has been saved for later.");
			Do("online");
			Assert.Equal(103, Stored("The mirror is broken").RelatedRoomMasterID);
		}

		[Fact]
		public void PhotosFromTheCameraAndTheLibraryGoWithTheTicketAnnotated()
		{
			SignIn();
			Do("tap QR", "scan " + Qr("v2||acme||23||501||1||40||Dishwasher||DW-01"), "tap Defect on equipment", "type Description = It leaks water",
				"camera " + Photo(), "tap Take photo", "tap TakePhotoButton.png");
			Until("Done");
			Do("tap Done");
			Do("tap 7", "tap Photo library", "library " + Photo(), "tap AnnotationText.png", "type text = Leak here", "tap EditableImage", "tap Save all", "tap Send");
			Until("The ticket has been sent");
			var photos = Stored("It leaks water").Photos;
			Assert.Equal(2, photos.Count);
			Assert.All(photos, p => Assert.NotEmpty(p.Data));

			// The annotation page draws on copies: a stroke drawn on further there leaves the photo's own stroke as it was.
			var stroke = new FreeFormShape();
			stroke.TouchDown(new Xamarin.Forms.Point(1, 1));
			var photo = new PhotoFile(null, photoShapes: new System.Collections.ObjectModel.ObservableCollection<BaseShape> { stroke });
			((FreeFormShape)photo.Clone().PhotoShapes[0]).TouchMove(new Xamarin.Forms.Point(2, 2));
			Assert.Single(stroke.Points);
		}

		[Fact]
		public void TheTicketPropertiesAreSentWithTheTicket()
		{
			SignIn();
			Do("tap QR", "scan " + Qr("v2||acme||9||101||1||Office||Reception"), "tap Cleaning", "type Description = Stains on the carpet", "tap Urgency", "tap High");
			Thread.Sleep(300); // a form row takes one tap a quarter of a second
			Do("tap Category");
			Until("Installations");
			Do("tap 3", "tap Doors and windows", "type Reference = R-17", "type People affected = 3", "tap switch", "tap 16", "tap Send");
			Until("The ticket has been sent");
			Assert.True(Stored("Stains on the carpet").IsComplaint);
			var values = Stored("Stains on the carpet").LayerData.ToDictionary(d => d.LayerFieldMasterID);
			Assert.Equal(7013, values[701].LayerFieldValueMasterID);
			Assert.Equal(7022, values[702].LayerFieldValueMasterID);
			Assert.Equal("R-17", values[703].Value);
			Assert.Equal("3", values[705].Value);
			Assert.Equal("false", values[707].Value);

			// Without the right to complain, the form has no complaint switch.
			Do("tap Home");
			ChangeToTheNorthDesk();
			Do("tap Report", "scan " + Qr("v2||acme/north||23||503||2||42||Gate||GATE-01"), "tap Defect on equipment");
			Assert.DoesNotContain("Complaint", Until("Description"));
		}

		[Fact]
		public void OfflineTheTicketIsSavedForLaterAndARemindsOfItWhileTheAppSleeps()
		{
			SignIn();
			Do("tap QR", "scan " + Qr("v2||acme||9||101||1||Office||Reception"), "tap Cleaning", "type Description = Bin is full", "offline", "tap Send");
			Until("The ticket could not be sent.");
			Do("tap Save for later");
			Until("The ticket has been saved for later.");
			Do("home");
			Assert.Contains("alarm at", Until("1 unsent ticket"));
			Do("open");
			Assert.Empty(AlarmManager.Scheduled);
		}

		[Fact]
		public void ATicketSavedForLaterLeavesWhenTheAppStartsAgainOnline()
		{
			SignIn();
			Do("offline", "tap QR", "scan " + Qr("v2||acme||9||101||1||Office||Reception"), "tap Cleaning", "type Description = Tap is dripping", "tap Send", "tap Save for later");
			AndroidDevice.SetOnline(true);
			StartTests.Relaunch();
			Assert.Equal(101, Stored("Tap is dripping").RelatedRoomMasterID);
		}

		[Fact]
		public void TheOutboxPageListsTheUnsentTicketsAndSendsThemWhenPulled()
		{
			SignIn();
			Do("offline", "tap QR", "scan " + Qr("v2||acme||9||101||1||Office||Reception"), "tap Cleaning", "type Description = Lamp is broken", "tap Send", "tap Save for later", "tap Home", "tap Outbox");
			Until("Lamp is broken");
			Do("online", "tap pull to refresh");
			Until("No unsent tickets");
			Assert.Equal(101, Stored("Lamp is broken").RelatedRoomMasterID);
		}

		/// <summary>Passes the app's requests on to the server; the reply to the first ticket sent is lost on the way back.</summary>
		static string LosingProxy(string serverUrl)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			var http = new HttpClient();
			var lost = false;
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					var context = await listener.GetContextAsync();
					var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
					var reply = await http.PostAsync(serverUrl.TrimEnd('/') + context.Request.RawUrl, new StringContent(body));
					if (!lost && body.Contains("\"SubmitTicketMobile\""))
					{
						lost = true;
						context.Response.Abort();
						continue;
					}
					var bytes = await reply.Content.ReadAsByteArrayAsync();
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			});
			return url.TrimEnd('/');
		}

		[Fact]
		public void ATicketWhoseReplyIsLostIsSentAgainAndStoredOnce()
		{
			SignIn(LosingProxy(server.Url));
			Do("tap QR", "scan " + Qr("v2||acme||9||101||1||Office||Reception"), "tap Cleaning", "type Description = Door is stuck", "tap Send");
			Until("The ticket could not be sent.");
			Do("tap Try again");
			Until("The ticket has been sent");
			Assert.Equal(101, Stored("Door is stuck").RelatedRoomMasterID);
			Assert.Equal(0, Outbox<TicketAction>.Instance.GetAllActionsCount());
		}

		[Fact]
		public void TheInfoOfAScannedObjectShowsItsServiceLevelMasterDataAndNotices()
		{
			SignIn();
			Do("tap Info", "scan " + Qr("v2||acme||9||101||1||Office||Reception"));
			Until("Notice board");
			Do("tap Main data");
			Until("Open weekdays 8:00–16:00");
			Do("back", "tap Notice board");
			Until("New chairs arrive in week 44.");
			Do("back", "tap Service level", "tap Fault reports", "tap https");
			Assert.Contains("intent: android.intent.action.VIEW https://video.acme.example/fault-reports", device.Messages());
		}

		[Fact]
		public void TheHistoryOfAScannedObjectListsItsTickets()
		{
			SignIn();
			Do("tap Info", "scan " + Qr("v2||acme||9||103||1||Toilet||Toilet"));
			Until("0.03 Toilet");
			Do("tap History");
			var history = Until("Last 5 tickets");
			Assert.Contains("The toilet keeps running", history);
			Assert.DoesNotContain("Too warm in the afternoon", history);

			// Where the desk shows no Info, History asks the server itself: offline that fails as an unreachable server does.
			Do("back", "back");
			ChangeToTheNorthDesk();
			Do("tap Report", "scan " + Qr("v2||acme/north||23||503||2||42||Gate||GATE-01"), "offline", "tap History");
			Until("dialog: Error / Network is unreachable");
			Do("tap OK", "online", "tap History");
			Assert.DoesNotContain("dialog", Until("Last 5 tickets"));
		}

		[Fact]
		public void TheServiceCenterIsCalledMailedAndShownOnTheMap()
		{
			SignIn();
			Do("tap Contact", "tap Service center", "tap Call", "tap Send email", "tap Show on map", "back", "tap Urgent", "tap Call");
			var started = device.Messages();
			Assert.Contains("tel:33123456", started);
			Assert.Contains("mailto:service@acme.example", started);
			Assert.Contains("geo:0,0?q=Vesterbrogade", started);
			Assert.Contains("tel:33999999", started);
		}
	}
}
