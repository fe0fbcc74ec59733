/*
 * Provides Google-style raster tiles on a spherical Mercator square centred on the origin, with
 * half of EarthSize on each side. Create derives that square from the corners of the single
 * level-0 tile and passes the base class a level-0 pixel size of EarthSize divided by 256, with 22
 * levels. MapToTileSpace turns map coordinates into fractional tile coordinates with row 0 at the
 * top, and TileToMapSpace goes back through TopLeft. GetURL builds each request from the host,
 * folder and layer code that MapType selects.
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
	class GoogleMapsTileProvider : TileProviderBase
	{
		public enum Type
		{
			Map,
			Satellite,
			Labels,
		};

		/// <summary>
		/// Full width of the square map space; all conversions in this class scale by it.
		/// </summary>
		private const double EarthSize = 40075016.68557849;
		public GoogleMapsTileProvider.Type MapType { get; set; }
		private string Folder
		{
			get
			{
				switch (this.MapType)
				{
					case Type.Map:
						return "vt";
					case Type.Satellite:
						return "kh";
					case Type.Labels:
						return "vt";
					default:
						return "vt";
				}
			}
		}
		private string Lyrs
		{
			get
			{
				switch (this.MapType)
				{
					case Type.Map:
						return "m";
					case Type.Satellite:
						return "s";
					case Type.Labels:
						return "h";
					default:
						return "m";
				}
			}
		}

		public GoogleMapsTileProvider(string baseUrl, int tileSize, Double2 min, Double2 max, double pixelSizeLevel0, int maxLevels) :
			base(tileSize, min, max, pixelSizeLevel0, maxLevels, 0, true)
		{
		}

		public static GoogleMapsTileProvider Create(GoogleMapsTileProvider.Type type)
		{
			AABS bbox_EPSG3785 = new AABS();
			bbox_EPSG3785.Update(TopLeft(true, 0, 0, 0));
			bbox_EPSG3785.Update(BottomRight(true, 0, 0, 0));
			int tileSize = 256;
			return new GoogleMapsTileProvider(GetBaseURL(type), tileSize,
					bbox_EPSG3785.Min, bbox_EPSG3785.Max, 
					GoogleMapsTileProvider.EarthSize / tileSize, 22) { MapType = type };
		}

		public override Double2 MapToTileSpace(Double2 position, int level)
		{
			// Here pixelSize is the width of one tile in map units. Example at level 1: there are
			// two tiles across, so the origin gives (1, 1) and the corner (-EarthSize/2,
			// EarthSize/2) gives (0, 0), because Y is flipped to count down from the top.
			int num_tiles = 1 << level;
			double  pixelSize = EarthSize / num_tiles;
			double tileCoordX = (position.X + EarthSize * 0.5) / pixelSize;
			double tileCoordY = (position.Y + EarthSize * 0.5) / pixelSize;
			tileCoordY = num_tiles - tileCoordY;

			return new Double2(tileCoordX, tileCoordY);
		}

		public override Double2 TileToMapSpace(Double3 tilePosition)
		{
			return GoogleMapsTileProvider.TopLeft(true, tilePosition.X, tilePosition.Y, (int)tilePosition.Z);
		}

		public override Double2 GetPixelOffset(Double2 userSpaceP1, Double2 userSpaceP2, int level)
		{
			Double2 p1 = this.MapToTileSpace(userSpaceP1, level);
			Double2 p2 = this.MapToTileSpace(userSpaceP2, level);
			var diff = p2 - p1;
			// The tile-coordinate difference times TileSize gives pixels, and Y grows downward
			// because MapToTileSpace flips it.
			var pixel_diff = diff * this.TileSize;

			return pixel_diff;
		}
	
		public override Double2 GetTopLeftMapSpaceOfBoundingbox(AABS bbox)
		{
			return new Double2 (bbox.Min.X, bbox.Max.Y);
		}

		protected override string GetURL(int x, int y, int level)
        {
            return
				string.Format(
					"{0}/{1}/lyrs={2}@162000000&hl=da&v=94&x={3}&y={4}&z={5}&s=Galileo", 
					GetBaseURL(MapType), Folder, Lyrs, x, y, level);
        }

		public static Double2 TopLeft(bool EPSG3785, double x, double y, int level)
		{
			// Tile indices are normalised to 0..1 and, for EPSG3785, shifted so the middle is 0
			// and Y points up. Example: level 1, tile (1, 0) gives (0, EarthSize/2).
			var total_tiles = 1 << level;

			var UV = new Double2(
				         x / total_tiles,
				         y / total_tiles);
			if (EPSG3785)
				UV = new Double2(
					(UV.X - 0.5) * GoogleMapsTileProvider.EarthSize,
					(0.5 - UV.Y) * GoogleMapsTileProvider.EarthSize);
			return UV;
		}

		public static Double2 BottomRight(bool EPSG3785, double x, double y, int level)
		{
			var total_tiles = 1 << level;
		     
			var UV = new Double2(
				         (x + 1) / total_tiles,
				         (y + 1) / total_tiles);
			if (EPSG3785)
				UV = new Double2(
					(UV.X - 0.5) * GoogleMapsTileProvider.EarthSize,
					(0.5 - UV.Y) * GoogleMapsTileProvider.EarthSize);
			return UV;
		}

		private static string GetBaseURL(Type type)
		{
			switch (type)
			{
				case Type.Map:
					return "http://mt0.google.com";
				case Type.Satellite:
					return "http://khm0.google.com";
				case Type.Labels:
					return "http://mt0.google.com";
				default:
					return "http://mt0.google.com";
			}
		}
	}
}
