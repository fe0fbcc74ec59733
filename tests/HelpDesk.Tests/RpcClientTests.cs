/*
 * Serve starts a loopback HttpListener, points SERVICE_BASE_URL at it and returns a task that
 * yields the XML of the first POST, which it answers with a fixed reply. The tests check what the
 * service clients send and how they read a value, an error code and a lost connection. The
 * SERVICE_BASE_URL collection keeps tests that set this process-wide variable from running at the
 * same time.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using CalbedexID.ClientLib.RPC;
using FM.Service;
using Xunit;

namespace HelpDesk.Tests
{
	[Collection("SERVICE_BASE_URL")]
	public class RpcClientTests
	{
		/// <summary>Points SERVICE_BASE_URL at a loopback listener that answers the first posted command with reply and hands it over.</summary>
		internal static Task<XElement> Serve(string reply)
		{
			// Port 0 lets the OS pick a free port, and the TcpListener is stopped so the
			// HttpListener can bind that same number.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Start();
			Environment.SetEnvironmentVariable("SERVICE_BASE_URL", $"http://127.0.0.1:{port}");
			return Task.Run(async () =>
			{
				var context = await listener.GetContextAsync();
				// What else the app fetches meanwhile, such as a map tile, is not the command.
				for (; context.Request.HttpMethod != "POST"; context = await listener.GetContextAsync())
				{
					context.Response.StatusCode = 404;
					context.Response.Close();
				}
				var command = XElement.Load(context.Request.InputStream);
				var bytes = Encoding.UTF8.GetBytes(reply);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
				// Stopping after one reply means a later request finds nothing listening, which
				// the second error test relies on.
				listener.Stop();
				return command;
			});
		}

		[Fact]
		public async Task AccountInformationIsPostedAsCommandAndReadFromValue()
		{
			var served = Serve("<Response Result=\"OK\"><Value><Name>acme</Name><Settings /><BaseUrl>http://h/acme</BaseUrl></Value></Response>");
			var result = new TaskCompletionSource<Account>();
			// The success and failure callbacks complete the same TaskCompletionSource, which
			// turns the Begin call into something that can be awaited.
			new AccountService().BeginGetAccountInformation("acme", (e, x) => result.SetException(e), a => result.SetResult(a));
			var account = await result.Task;
			var command = await served;
			Assert.Equal("GetAccountInformation", (string)command.Attribute("Name"));
			Assert.Equal("acme", (string)command.Element("accountName"));
			Assert.Equal("http://h/acme", account.BaseUrl);
			Assert.Empty(account.Settings);
		}

		[Fact]
		public async Task ErrorCodeAndLostConnectionReachTheErrorHandlerAsServerExceptions()
		{
			var served = Serve("<Response Result=\"InvalidUserInput\" Message=\"'x' is not a valid helpdesk id\" />");
			// The listener still receives the command although this URL names another host, so the
			// client's requests follow SERVICE_BASE_URL.
			var client = new MobilePMServiceClient("<RequestInfo Authentication=\"IdAuth:\" />", "https://acme.service.example/acme/service/Preventivemaintenance/MobilePMService.aspx");
			var failure = new TaskCompletionSource<(Exception, XElement)>();
			// Both handlers complete one task, and a success yields (null, null), which the type
			// assertion below rejects.
			client.BeginGetRegionIdFromHelpDeskId("x", (e, x) => failure.SetResult((e, x)), id => failure.SetResult((null, null)));
			var (error, xml) = await failure.Task;
			var command = await served;
			Assert.Equal("<RequestInfo Authentication=\"IdAuth:\" />", (string)command.Element("requestInfo"));
			var serverError = Assert.IsType<BaseClient.ServerException>(error);
			Assert.Equal("InvalidUserInput", serverError.ResultCode);
			Assert.Equal("'x' is not a valid helpdesk id", serverError.Message);
			Assert.Equal("Response", xml.Name.LocalName);

			// The listener is gone now, so the next call finds nothing listening.
			var lost = await Assert.ThrowsAsync<BaseClient.NetworkException>(() => client.GetRegionIdFromHelpDeskIdAsync("x"));
			Assert.Equal("NetworkError", lost.ResultCode);
		}
	}
}
