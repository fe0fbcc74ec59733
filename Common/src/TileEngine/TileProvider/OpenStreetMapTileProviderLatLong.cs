/*
 * Serves OpenStreetMap-family tiles where map space holds points as (latitude, longitude) in
 * degrees and provider space is spherical Mercator scaled by EarthSize. Map-space inputs are
 * projected with LatLongToMercator before any tile or pixel math, and results come back through
 * MercatorToLatLong. Tile indexing matches the Google provider: a square EarthSize wide with row 0
 * at the top, and Create sets 256-pixel tiles and 19 levels. GetBaseURL picks the host from
 * MapType and UseSecureConnection, and throws for combinations it does not list.
 */
using System;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;
using Calbedex.Shared;
using Calbedex.Shared.Util;

namespace TileEngine.TileProvider
{
	public class OpenStreetMapTileProviderLatLong : TileProviderBase
	{		
		const double EarthSize = 40075016.68557849;
		public bool UseSecureConnection { get; set; }
		public Type MapType { get; set; }

		/// <summary>
		/// Providing tiles through lat long coordinates
		/// This class implements the translation from lat/long 
		/// to a format accepted by the tile provider
		/// </summary>
		/// <param name="tileSize">Tile size.</param>
		/// <param name="min">Minimum coord.</param>
		/// <param name="max">Max coord.</param>
		/// <param name="pixelSizeLevel0">Pixel size level 0.</param>
		/// <param name="maxLevels">Max level.</param>
		public OpenStreetMapTileProviderLatLong (int tileSize, Double2 min, Double2 max, double pixelSizeLevel0, int maxLevels) :
			base(tileSize, min, max, pixelSizeLevel0, maxLevels, 0, false)
		{
		}

		public static OpenStreetMapTileProviderLatLong Create(OpenStreetMapTileProviderLatLong.Type type)
		{
			AABS bbox_EPSG3785 = new AABS ();
			bbox_EPSG3785.Update(TopLeft(true, 0, 0, 0));
			bbox_EPSG3785.Update(BottomRight(true, 0, 0, 0));
			int tileSize = 256;
			// The constructor passes useCache false, so RequestTile never reads or writes
			// TileCache for these tiles.
			return new OpenStreetMapTileProviderLatLong(tileSize,
					bbox_EPSG3785.Min, bbox_EPSG3785.Max, 
					EarthSize / tileSize, 19) { MapType = type };
		}

		public override Double2 MapToTileSpace (Double2 mapPosition, int level)
		{
			// The arguments are swapped because map points keep latitude in X and longitude in Y.
			var pp = LatLongToMercator(mapPosition.Y, mapPosition.X);

			return this.ProviderToTileSpace (pp, level);
		}

		public Double2 ProviderToTileSpace(Double2 position, int level)
		{			
			int num_tiles = 1 << level;
			double  pixelSize = EarthSize / num_tiles;
			double tileCoordX = (position.X + EarthSize * 0.5) / pixelSize;
			double tileCoordY = (position.Y + EarthSize * 0.5) / pixelSize;
			tileCoordY = num_tiles - tileCoordY;

			return new Double2 (tileCoordX, tileCoordY);
		}

		public override Double2 TileToMapSpace(Double3 tilePosition)
		{
			var topleft = TopLeft (true, tilePosition.X, tilePosition.Y, (int)tilePosition.Z);
	
			return this.MercatorToLatLong (topleft.X, topleft.Y);
		}

		public override Double2 GetPixelOffset(Double2 mapSpaceP1, Double2 mapSpaceP2, int level)
		{
	
			Double2 p1 = this.MapToProviderSpace (mapSpaceP1);
			Double2 p2 = this.MapToProviderSpace (mapSpaceP2);

			double pixelSize = PixelSizeLevel0 / Math.Pow (2, level);

			// Both distances are in Mercator units divided by the pixel size at this level. Y is
			// p1 minus p2, so a move north gives a negative offset and pixel Y grows downward.
			// Example: at level 0 the pixel size is EarthSize/256, so moving 180 degrees of
			// longitude east gives X 128.
			var result = new Double2 ((p2.X - p1.X) / pixelSize, (p1.Y - p2.Y) / pixelSize);

			return result;
		}

		public override Double2 GetTopLeftMapSpaceOfBoundingbox(AABS bbox)
		{
			// Max.X is the largest latitude and Min.Y is the smallest longitude, which gives the
			// north-west corner.
			return new Double2 (bbox.Max.X, bbox.Min.Y);
		}

		protected override string GetURL(int x, int y, int level)
		{
			return string.Format ("{0}/{1}/{2}/{3}.png", OpenStreetMapTileProviderLatLong.GetBaseURL (this.MapType, this.UseSecureConnection), level, x, y);
		}

		public static Double2 TopLeft (bool EPSG3785, double x, double y, int level)
		{
			var total_tiles = 1 << level;

			var UV = new Double2 (
				(x / total_tiles),
				(y / total_tiles));
			if (EPSG3785)
				UV = new Double2 (
					(UV.X - 0.5) * EarthSize,
					(0.5 - UV.Y) * EarthSize);
			return UV;
		}

		public static Double2 BottomRight (bool EPSG3785, double x, double y, int level)
		{
			var total_tiles = 1 << level;

			var UV = new Double2 (
				((double)(x + 1) / total_tiles),
				((double)(y + 1) / total_tiles));
			if (EPSG3785)
				UV = new Double2 (
					(UV.X - 0.5) * EarthSize,
					(0.5 - UV.Y) * EarthSize);
			return UV;
		}

		protected override Double2 MapToProviderSpace(Double2 p)
		{
			return this.LatLongToMercator (p.Y, p.X);
		}

		protected override Double2 ProviderToMapSpace(Double2 p)
		{
			return this.MercatorToLatLong (p.X, p.Y);
		}

		public Double2 LatLong2TileCoord(Double2 latlong)
		{
			// The result is a whole-world tile coordinate in 0..1, with longitude taken from Y and
			// latitude from X, and Y measured down from the top. Latitude 0, longitude 0 gives
			// (0.5, 0.5).
			return new Double2 (latlong.Y / 360.0 + 0.5,
				0.5 - (Math.Log(Math.Tan((90 + latlong.X) * Math.PI / 360.0)) / Math.PI) * 0.5);
		}

		public Double2 TileCoord2LatLong(Double2 tilecoord)
		{
			// Inverse of LatLong2TileCoord, returning (latitude, longitude); a tile Y of 0.5 gives
			// latitude 0.
			return new Double2 (
				(180.0 / Math.PI) * (2.0 * Math.Atan (Math.Exp ((1 - (2.0 * tilecoord.Y)) * Math.PI)) - Math.PI * 0.5),
				tilecoord.X * 360.0 - 180.0);
		}

		public Double2 LatLongToMercator(double lon, double lat)
		{
			var x = lon * EarthSize / 360;
			// Latitude goes through ln(tan(45° + lat/2)) expressed in degrees, then both axes are
			// scaled by EarthSize/360. Latitude 0 gives y 0, and longitude 180 gives x
			// EarthSize/2.
			var y = Math.Log (Math.Tan((90 + lat) * Math.PI / 360.0)) / (Math.PI / 180);
			y = y * EarthSize / 360;

			return new Double2 (x, y);
		}

		public Double2 MercatorToLatLong(double x, double y)
		{
			var lon = x / EarthSize * 360;
			var lat = y / EarthSize * 360;
			// Inverts LatLongToMercator: y is first turned back into degrees, then 2·atan(e^y) −
			// 90° recovers latitude, so y 0 gives latitude 0.
			lat = (180.0 / Math.PI) * (2.0 * Math.Atan (Math.Exp (lat * Math.PI / 180)) - Math.PI * 0.5);

			return new Double2(lat, lon);
		}

		private static string GetBaseURL(Type type, bool secureConnection = false)
		{
			// Only Map has a secure host here; any other type throws.
			if (secureConnection) {
				switch (type) {
				case Type.Map:
					return
							"https://a.tile.openstreetmap.org";
				default:
					throw new Exception ("Secure (https) version does not exist for this map type");
				}
			} else {
				switch (type) {
				case Type.Map:
					return
							"http://tile.openstreetmap.org";
				case Type.Bike:
					return
							"http://c.tile.opencyclemap.org/cycle";
				case Type.Osma:
					return
							"http://a.tah.openstreetmap.org/Tiles/tile";
				default:
					throw new Exception ("The chosen map type is not supported");
				}
			}

		}

		public enum Type 
		{
			Map, 			// default OSM maps
			Osma, 			// alternative rendering of OSM maps
			Bike, 			// open cycle map overlay
			MapQuest,
			/// <summary>
			/// This alias has the same value as Map, so it takes the Map branches in GetBaseURL.
			/// </summary>
			OSMMapnikForCoordinateSystem = Map
		};
	}
}
