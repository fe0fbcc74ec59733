// Replacement for the maker's RPC client library: commands as XML over HTTP POST, answered by a Response element.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Calbedex.Shared.Util;
using Calbedex.Shared.Xml;

namespace CalbedexID.ClientLib.RPC
{
	/// <summary>
	/// Posts &lt;Command Name Version&gt; with one child element per argument to the service URL.
	/// The answer is &lt;Response Result="OK"&gt;&lt;Value&gt;…&lt;/Value&gt;&lt;/Response&gt;, or a Result code with a Message,
	/// which becomes a ServerException unless HandleServerError deals with it. No answer at all is a
	/// NetworkException. Begin* calls run on the pool and call back there.
	/// </summary>
	public class BaseClient
	{
		public class ServerException : Exception
		{
			public string ResultCode;
			public XElement Response;

			public ServerException(string resultCode, string message, XElement response = null) : base(message)
			{
				ResultCode = resultCode;
				Response = response;
			}
		}

		public class NetworkException : ServerException
		{
			public NetworkException(string message) : base("NetworkError", message)
			{
			}
		}

		public class CommandBuilder
		{
			internal readonly XElement Command;
			static readonly Serializer Writer = new Serializer();

			public CommandBuilder(string name, int version)
			{
				Command = new XElement("Command", new XAttribute("Name", name), new XAttribute("Version", version));
			}

			public CommandBuilder AddArgumentSimple<T>(string name, T value) => AddArgument(name, value);

			public CommandBuilder AddArgument<T>(string name, T value)
			{
				Command.Add(Writer.Serialize(value, name));
				return this;
			}
		}

		protected Serializer serializer = new Serializer();

		/// <summary>Called when the Begin* calls started on this client have all finished.</summary>
		public EventHandler AllCompleted;

		readonly string url;
		int pending;

		public BaseClient(string url)
		{
			this.url = url;
		}

		/// <summary>Called with the Result code and Message of each failed command; returning false makes it a ServerException.</summary>
		public virtual bool HandleServerError(string result, string message) => false;

		public XElement SendCommandXml(CommandBuilder c) => SendCommandXmlAsync(c).GetAwaiter().GetResult();

		public async Task<XElement> SendCommandXmlAsync(CommandBuilder c)
		{
			XElement response;
			try
			{
				var content = new StringContent(c.Command.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml");
				using (var reply = await SimpleHttpClient.Http.PostAsync(ServiceUrl.Rewrite(url), content).ConfigureAwait(false))
				{
					reply.EnsureSuccessStatusCode();
					response = XElement.Parse(await reply.Content.ReadAsStringAsync().ConfigureAwait(false));
				}
			}
			catch (Exception e)
			{
				throw new NetworkException(e.Message);
			}
			var result = (string)response.Attribute("Result");
			if (result != "OK")
			{
				var message = (string)response.Attribute("Message");
				if (!HandleServerError(result, message))
					throw new ServerException(result, message, response);
			}
			return response;
		}

		public void BeginSendCommandBoxed<T>(CommandBuilder c, Action<Exception, XElement> errorhandler, Action<T> callback)
			=> _ = Begin(c, errorhandler, response => (T)serializer.GetValue(typeof(T), "Value", Serializer.GetDBNull(), response, "Response"), callback);

		public void BeginSendCommandBoxed(CommandBuilder c, Action<Exception, XElement> errorhandler, Action callback)
			=> _ = Begin<object>(c, errorhandler, response => null, r => callback?.Invoke());

		/// <summary>An exception thrown by callback is not passed to errorhandler; it ends the returned task.</summary>
		async Task Begin<T>(CommandBuilder c, Action<Exception, XElement> errorhandler, Func<XElement, T> read, Action<T> callback)
		{
			Interlocked.Increment(ref pending);
			try
			{
				T value;
				try
				{
					value = read(await SendCommandXmlAsync(c).ConfigureAwait(false));
				}
				catch (Exception e)
				{
					errorhandler?.Invoke(e, (e as ServerException)?.Response);
					return;
				}
				callback?.Invoke(value);
			}
			finally
			{
				if (Interlocked.Decrement(ref pending) == 0)
					AllCompleted?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}

namespace CalbedexID.ClientLib.Portable
{
	/// <summary>Stand-in for the sign-in service, which is not part of this build: every request reports a NetworkException.</summary>
	public static class Login
	{
		public static void GetAuth(string email, string password, Action<Exception> error, Action<string> success)
			=> error?.Invoke(ServiceConnection.Unavailable());

		public static void RequestResetPassword(string email, Action<Exception> error, Action success)
			=> error?.Invoke(ServiceConnection.Unavailable());
	}

	/// <summary>Stand-in for the sign-in service connection; see Login.</summary>
	public class ServiceConnection
	{
		public class AuthResult
		{
			public string Auth;
		}

		public static ServiceConnection GetService() => new ServiceConnection();

		public void BeginGetAuthFromSSOToken(string token, int realmId, Action<Exception, XElement> error, Action<AuthResult> callback)
			=> error?.Invoke(Unavailable(), null);

		internal static Exception Unavailable() => new RPC.BaseClient.NetworkException("The sign-in service is not available");
	}
}
