// Replacement for the maker's shared helpers: number format, imperial units, and the HTTP download client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Calbedex.Shared
{
	public static class Globals
	{
		public static readonly NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;
	}

	public static class DalMath
	{
	}
}

namespace Calbedex.Shared.Util
{
	public static class UnitConversions
	{
		/// <summary>Feet, inches and eighths of an inch, e.g. 1.0 m gives 3' 3 3/8".</summary>
		public static string MeterDistanceToImperialFIEString(double meters)
		{
			long eighths = (long)Math.Round(meters / 0.0254 * 8);
			long feet = eighths / 96, inches = eighths % 96 / 8, rest = eighths % 8;
			string fraction = "";
			if (rest != 0)
			{
				long den = 8;
				while (rest % 2 == 0)
				{
					rest /= 2;
					den /= 2;
				}
				fraction = " " + rest + "/" + den;
			}
			return feet + "' " + inches + fraction + "\"";
		}
	}

	/// <summary>Downloads over HTTP and hands the body to callbacks on a pool thread.</summary>
	public class SimpleHttpClient
	{
		/// <summary>Thrown by a success callback to have the download tried again.</summary>
		public class DownloadFailureAllowRetryException : Exception
		{
			public DownloadFailureAllowRetryException(string message) : base(message) { }
		}

		internal static readonly HttpClient Http = new HttpClient(new DeviceNetwork { InnerHandler = new HttpClientHandler() });

		/// <summary>Whether the device has a network, as the device sets it; without one, every download and RPC call fails as for a host out of reach.</summary>
		public static bool NetworkConnected { get; set; } = true;

		class DeviceNetwork : DelegatingHandler
		{
			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
				=> NetworkConnected ? base.SendAsync(request, cancellationToken)
					: throw new HttpRequestException("Network is unreachable", new SocketException((int)SocketError.NetworkUnreachable));
		}

		CancellationTokenSource cancel = new CancellationTokenSource();

		/// <summary>Makes every download still running report an OperationCanceledException.</summary>
		public void CancelPendingRequests()
		{
			Interlocked.Exchange(ref cancel, new CancellationTokenSource()).Cancel();
		}

		/// <summary>Downloads url, tried again up to retries more times when it fails.</summary>
		public Task DownloadStreamAsync(string url, Action<Stream> success, Action<Exception> error, int retries)
			=> Download(new[] { url }, retries, s => success(s[0]), error);

		/// <summary>Downloads url; retry allows one more try after a failure.</summary>
		public Task DownloadMemoryAsync(string url, bool retry, Action<MemoryStream> success, Action<Exception> error)
			=> Download(new[] { url }, retry ? 1 : 0, s => success(s[0]), error);

		/// <summary>Downloads all urls and hands over one stream each, in the same order.</summary>
		public Task DownloadMemoryAsync(IEnumerable<string> urls, bool retry, Action<MemoryStream[]> success, Action<Exception> error)
			=> Download(urls.ToList(), retry ? 1 : 0, success, error);

		async Task Download(IList<string> urls, int retries, Action<MemoryStream[]> success, Action<Exception> error)
		{
			var token = cancel.Token;
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					var streams = await Task.WhenAll(urls.Select(async url =>
					{
						using (var response = await Http.GetAsync(ServiceUrl.Rewrite(url), token).ConfigureAwait(false))
						{
							response.EnsureSuccessStatusCode();
							return new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
						}
					})).ConfigureAwait(false);
					success(streams);
					return;
				}
				catch (Exception e) when (!(e is OperationCanceledException) && attempt < retries)
				{
				}
				catch (Exception e)
				{
					error?.Invoke(token.IsCancellationRequested ? new OperationCanceledException(e.Message, e, token) : e);
					return;
				}
			}
		}
	}

	/// <summary>The setting SERVICE_BASE_URL (e.g. http://127.0.0.1:5080), when set, replaces scheme, host and port of each outgoing URL.</summary>
	static class ServiceUrl
	{
		public static string Rewrite(string url)
		{
			var setting = Environment.GetEnvironmentVariable("SERVICE_BASE_URL");
			if (string.IsNullOrEmpty(setting))
				return url;
			var target = new Uri(setting);
			return new UriBuilder(url) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri.AbsoluteUri;
		}
	}
}
