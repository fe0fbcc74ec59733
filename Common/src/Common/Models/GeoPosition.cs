/*
 * Latitude/longitude pair that parses from and writes to "lat;lon" text with a '.' decimal
 * separator whatever the device culture. It also computes distances in kilometres and formats them
 * as text.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Models
{
	public class GeoPosition
	{
		private const char geoPositionSeparator = ';';

		/// <summary>
		/// A fixed separator keeps the text the same on every culture, so "52.5;13.4" written on
		/// one device parses the same on another.
		/// </summary>
		private readonly NumberFormatInfo numberFormatProvider = new NumberFormatInfo { NumberDecimalSeparator = "." };

		public double Latitude { get; set; }
		public double Longitude { get; set; }
		/// <summary>
		/// The 0,0 position, which the string constructor produces for empty or unparsable input,
		/// reports as not available.
		/// </summary>
		public bool IsAvailable => Latitude != 0 || Longitude != 0;

		public GeoPosition(double latitude, double longitude)
		{
			this.Latitude = latitude;
			this.Longitude = longitude;
		}

		public GeoPosition(Position input) : this(input.Latitude, input.Longitude) { }

		/// <summary>
		/// Null or empty input gives 0,0. Input that fails to parse, or that has no second part
		/// such as "52.5", throws inside the try and also falls back to 0,0. Parts after the second
		/// are ignored.
		/// </summary>
		public GeoPosition(string semiColorSepratedLatLong)
		{
			if (string.IsNullOrEmpty(semiColorSepratedLatLong))
			{
				Latitude = 0;
				Longitude = 0;
				return;
			}

			try
			{
				var parts = semiColorSepratedLatLong.Split(geoPositionSeparator);
				Latitude = Convert.ToDouble(parts[0],numberFormatProvider);
				Longitude = Convert.ToDouble(parts[1], numberFormatProvider);
			}
			catch
			{
				Latitude = 0;
				Longitude = 0;
			}
		}

		public string ToSemiColonSepString()
		{
			var lat = Latitude.ToString(numberFormatProvider);
			var lon = Longitude.ToString(numberFormatProvider);

			return $"{lat}{geoPositionSeparator}{lon}";
		}

		/// <summary>
		/// Rounds to three decimals of a kilometre, which is whole metres. For example, 0.25 km
		/// gives "250 m", and 3.456 km gives "3.5 km" through N1 in the current culture.
		/// </summary>
		public string GetDistanceString(double latitude, double longitude)
		{
			var distance = this.GetDistanceTo(latitude, longitude, 3);
			if (distance < 1)
			{
				var metr = Math.Round(distance * 1000);
				return $"{metr} m";
			}
			return $"{distance:N1} km";
		}
	
    public double GetDistanceTo(double latitude, double longitude)
		{
			return Distance(Latitude, Longitude, latitude, longitude);
		}

		public double GetDistanceTo(double latitude, double longitude, int roundToDecimals)
		{
			return GetDistanceTo(new GeoPosition(latitude, longitude), roundToDecimals);
		}

		public double GetDistanceTo(GeoPosition other, int roundToDecimals)
		{
			return Math.Round(
				Distance(Latitude, Longitude, other.Latitude, other.Longitude),
				roundToDecimals);
		}

		public double GetDistanceTo(GeoPosition other)
		{
			return Distance(Latitude, Longitude, other.Latitude, other.Longitude);
		}

		/// <summary>
		/// Spherical law of cosines. The central angle in degrees times 60 gives nautical miles,
		/// times 1.1515 gives statute miles, and times 1.609344 gives kilometres. One degree of
		/// latitude apart is about 111.19 km.
		/// </summary>
		public static double Distance(double lat1, double lon1, double lat2, double lon2)
		{
			var theta = lon1 - lon2;
			var dist = Math.Acos(Math.Max(-1.0, Math.Min(1.0, Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta)))));
			dist = Rad2Deg(dist);
			dist = dist * 60 * 1.1515;
			dist = dist * 1.609344;
			return dist;
		}

		private static double Deg2Rad(double deg)
		{
			return deg * Math.PI / 180.0;
		}

		private static double Rad2Deg(double rad)
		{
			return rad / Math.PI * 180.0;
		}
		public Position ToXamarinPosition()
		{
			return new Position
			{
				Latitude = Latitude,
				Longitude = Longitude
			};
		}
	}



}
