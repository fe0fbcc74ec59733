/*
 * Serves tiles of one large image stored as a Zoomify pyramid, where MaxZoomLevel is full
 * resolution and each lower level halves the image. Map space is the rectangle from min to max. A
 * tile spans PixelSizeLevel0 / 2^level × TileSize map units, measured from min.X and from max.Y
 * downward unless MapSpaceHasInvertedY is set. GetURL turns a tile into its global index across
 * all levels to find its TileGroup folder. CreateFromProperties builds a provider from map and
 * image XML attributes.
 */
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;
using Calbedex.Shared;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using System;

namespace TileEngine.TileProvider
{   
    public class ZoomifyTileProvider : TileProviderBase
    {
	    private Double2 TotalImageSize;

        private string BaseURL { get; set; }
        public string FileExtension { get; set; } = "png";
        private int TilesPerFolder { get; set; } = 256;

        public ZoomifyTileProvider(string baseUrl, int tileSize, Double2 min, Double2 max, double pixelSizeLevel0, int maxLevels, Double2 totalImageSize) :
            base(tileSize, min, max, pixelSizeLevel0, maxLevels)
        {
			this.TotalImageSize = totalImageSize;
            BaseURL = baseUrl;
        }

        public override Double2 GetPixelOffset(Double2 mapSpaceP1, Double2 mapSpaceP2, int level)
        {
            Double2 p1 = this.MapToTileSpace(mapSpaceP1, level);
            Double2 p2 = this.MapToTileSpace(mapSpaceP2, level);
            var diff = p2 - p1;
            var pixel_diff = diff * this.TileSize;

            return pixel_diff;
        }

        public override Double2 MapToTileSpace(Double2 mapPosition, int level)
        {
            var position = MapToProviderSpace(mapPosition);
            double pixelSize = PixelSizeLevel0 / Math.Pow(2f, level) * (TileSize);
            double x = (position.X - _min.X) / (pixelSize);
            double y;

            if (MapSpaceHasInvertedY)
                y = (position.Y - _min.Y) / (pixelSize);
            else
                y = (_max.Y - position.Y) / (pixelSize);

            return new Double2(x, y);
        }

        public override Double2 TileToMapSpace(Double3 tilePosition)
        {
            double pixelSize = PixelSizeLevel0 / Math.Pow(2f, tilePosition.Z);
            Double2 p;
            if (MapSpaceHasInvertedY)
                p = new Double2(pixelSize * TileSize * tilePosition.X + _min.X, tilePosition.Y * pixelSize * TileSize + _min.Y);
            else
                p = new Double2(pixelSize * TileSize * tilePosition.X + _min.X, _max.Y - tilePosition.Y * pixelSize * TileSize);

            var res = ProviderToMapSpace(p);
            return res;
        }

        protected override String GetURL(int x, int y, int level)
        {
            int pictureWidth = (int)TotalImageSize.X;
            int pictureHeight = (int)TotalImageSize.Y;
					
            // Halving with rounding up, from MaxZoomLevel down to the requested level, gives the
            // image size at this level.
            for (int j = (int)MaxZoomLevel; j > level; j--)
            {
                pictureWidth = (pictureWidth + 1) / 2;
                pictureHeight = (pictureHeight + 1) / 2;
            }

            // Index within this level in row-major order, with (w - 1) / TileSize + 1 tiles per
            // row, which is w / TileSize rounded up.
            int calculatedNumber = x + ((pictureWidth - 1) / TileSize + 1) * y;
            // Adds the tile count of every coarser level down to 0, so the numbering runs through
            // level 0 first. Example: a 1000x600 image with 256-pixel tiles, MaxZoomLevel 2 and
            // tile (1, 1, 1): this level is 500x300 with 2 tiles per row, giving 3, plus 1 tile
            // for level 0, so index 4 in TileGroup0.
            for (int i = level; i > 0; i--)
            {
                pictureWidth = (pictureWidth + 1) / 2;
                pictureHeight = (pictureHeight + 1) / 2;
                calculatedNumber += ((pictureWidth - 1) / TileSize + 1) * ((pictureHeight - 1) / TileSize + 1);
            }

            int groupNumber = calculatedNumber / TilesPerFolder;
            return String.Format("{0}/TileGroup{1}/{2}-{3}-{4}.{5}", BaseURL, groupNumber, level, x, y, FileExtension);
        }

        public static ZoomifyTileProvider CreateFromProperties(string baseUrl, System.Xml.Linq.XElement mapProperties, System.Xml.Linq.XElement imageProperties)
        {
            var nfi = Globals.nfi;

            // XElement.Attribute returns null for a missing attribute, so reading .Value then
            // throws a NullReferenceException.
            float minU = float.Parse(mapProperties.Attribute("MIN_U").Value, nfi);
            float minV = float.Parse(mapProperties.Attribute("MIN_V").Value, nfi);
            float maxU = float.Parse(mapProperties.Attribute("MAX_U").Value, nfi);
            float maxV = float.Parse(mapProperties.Attribute("MAX_V").Value, nfi);

            int zoomLevels = int.Parse(mapProperties.Attribute("MAX_ZOOM").Value, nfi);
            int imageWidth = int.Parse(mapProperties.Attribute("IMAGEWIDTH").Value, nfi);
            int imageHeight = int.Parse(mapProperties.Attribute("IMAGEHEIGHT").Value, nfi);

            int tileSize = int.Parse(imageProperties.Attribute("TILESIZE").Value, nfi);
            string extension = imageProperties.Attribute("EXTENSION").Value;

            Double2 min = new Double2(minU, minV);
            Double2 max = new Double2(maxU, maxV);
            // Chosen so that the pixel size at MAX_ZOOM equals the map width per image pixel.
            // Example: a width of 1000 over 4000 pixels with 4 levels gives 0.25 × 16 = 4, and 4 /
            // 2^4 = 0.25 at full resolution.
            double pixelSizeLevel0 = (max.X - min.X) / imageWidth * Math.Pow(2, zoomLevels);

            return new ZoomifyTileProvider(baseUrl, tileSize, min, max, pixelSizeLevel0, zoomLevels, new Double2(imageWidth, imageHeight))
            {
                FileExtension = extension
            };
        }
    }
}
