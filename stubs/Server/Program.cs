// Replacement server for the app's backend: the account service, the MobilePM service, the version file and map tiles, on 127.0.0.1.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Calbedex.Shared.Xml;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace HelpDesk.Server
{
	/// <summary>
	/// Answers by path, whatever host a URL of the app named: the account service, each customer's
	/// MobilePM service (under /service or not), the version file and map tiles. The data comes from
	/// seed.xml beside the program. Options: --port N (5080 when left out), --versions FILE (the version
	/// file; helpdeskversions.xml beside the program when left out).
	/// </summary>
	public static class Program
	{
		static readonly Serializer serializer = new Serializer();
		static readonly byte[] Tile = Png(256, 0xEE, 0xEB, 0xE4);

		public static void Main(string[] args) => Create(args).Run();

		public static WebApplication Create(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration.GetValue("port", 5080)}");
			builder.Services.AddSingleton(Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.xml")));
			var app = builder.Build();
			var store = app.Services.GetRequiredService<Store>();

			app.MapPost("/accountservicerpc.aspx", (HttpRequest request) =>
				Rpc(request, (name, command) => store.RunAccountCommand(name, command, $"{request.Scheme}://{request.Host}")));
			app.MapPost("/{customer}/service/Preventivemaintenance/MobilePMService.aspx", (string customer, HttpRequest request) =>
				Rpc(request, (name, command) => store.RunServiceCommand(customer, name, command)));
			app.MapPost("/{customer}/Preventivemaintenance/MobilePMService.aspx", (string customer, HttpRequest request) =>
				Rpc(request, (name, command) => store.RunServiceCommand(customer, name, command)));
			var versions = Path.GetFullPath(builder.Configuration.GetValue("versions", Path.Combine(AppContext.BaseDirectory, "helpdeskversions.xml")));
			app.MapGet("/helpdeskversions.xml", () => Results.File(versions, "text/xml"));
			app.MapGet("/{z:int}/{x:int}/{y:int}.png", () => Results.File(Tile, "image/png"));
			return app;
		}

		/// <summary>Reads the posted Command and answers &lt;Response Result="OK"&gt;&lt;Value&gt;…, or the Result code and Message of the failure.</summary>
		static async Task<IResult> Rpc(HttpRequest request, Func<string, XElement, object> run)
		{
			XElement command;
			try
			{
				command = await XElement.LoadAsync(request.Body, LoadOptions.None, request.HttpContext.RequestAborted);
			}
			catch (XmlException)
			{
				return Results.BadRequest();
			}
			XElement response;
			try
			{
				response = new XElement("Response", new XAttribute("Result", "OK"), serializer.Serialize(run((string)command.Attribute("Name"), command), "Value"));
			}
			catch (CommandException e)
			{
				response = Error(e.Result, e.Message);
			}
			catch (Exception e) when (e is Serializer.ArgumentMissingException || e is FormatException || e is OverflowException || e is ArgumentException)
			{
				response = Error("InvalidInput", e.Message);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				response = Error("ServerError", e.Message);
			}
			return Results.Text(response.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
		}

		static XElement Error(string result, string message) => new XElement("Response", new XAttribute("Result", result), new XAttribute("Message", message));

		/// <summary>A size×size RGB PNG of one colour, a darker line along its top and left edges.</summary>
		static byte[] Png(int size, byte r, byte g, byte b)
		{
			var raw = new MemoryStream();
			for (int y = 0; y < size; y++)
			{
				raw.WriteByte(0);
				for (int x = 0; x < size; x++)
				{
					int edge = x == 0 || y == 0 ? 48 : 0;
					raw.Write(new[] { (byte)(r - edge), (byte)(g - edge), (byte)(b - edge) });
				}
			}
			var zlib = new MemoryStream();
			using (var z = new ZLibStream(zlib, CompressionLevel.Optimal, true))
				raw.WriteTo(z);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", BigEndian(size).Concat(BigEndian(size)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", zlib.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (var v in body)
			{
				crc ^= v;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BigEndian(data.Length));
			s.Write(body);
			s.Write(BigEndian((int)~crc));
		}

		static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
	}
}
