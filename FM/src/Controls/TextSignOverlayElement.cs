/*
 * Keeps a list of signs. Each sign has text, a colour and a tile pixel position that is computed
 * once from its map position when it is added. On each render, AddTransformedMeshes stores the
 * transform, creates the dot-texture renderer the first time, rebuilds the font's text and adds a
 * circle or oval mesh per sign according to DrawingMode, then one text mesh for all signs. Hit
 * tests use the stored transform to turn both the touched point and each sign into UI units, and
 * they find nothing before the first render.
 */
using System.Collections.Generic;
using System.Linq;
using Common.BitmapFont;
using Common.DependencyServices;
using Common.Overlay;
using Common.Utilities;
using Calbedex.Shared.Geometry2D;
using TileEngine.TileProvider;

namespace FM.Controls
{
    /// <summary>
    /// Text signs at map positions, drawn as a coloured dot or bubble with the text on it: the
    /// building counts of map clusters and the labels of signs.
    /// </summary>
    public class TextSignOverlayElement : OverlayElementBase
    {
        /// <summary>
        /// PixelPosition is filled by AddSign from MapPosition; changing MapPosition afterwards
        /// does not update it.
        /// </summary>
        public class Sign
        {
            public string Text;
            public Double2 MapPosition;
            public Double2 PixelPosition;
            public uint Color;
        }

        /// <summary>
        /// Name of an embedded resource, loaded into a texture on the first render that has signs.
        /// </summary>
        const string DotTexture = "Common.TileEngine.Overlay.circle.png";
        const float TextSize = 14;
        /// <summary>
        /// In UI units: the circle size, the hit-test distance and, in SignBubble mode, the upward
        /// shift of the bubble.
        /// </summary>
        const double Radius = 18;

        private readonly List<Sign> Signs = new List<Sign>();
        private readonly TileProviderBase Provider;
        private readonly TextRenderer Font;
        private TextSignRenderer SignRenderer;
        /// <summary>
        /// Null until AddTransformedMeshes first runs; while it is null, GetSignAtPosition returns
        /// null.
        /// </summary>
        private Float3x3? LastTransform;

        public TextDrawingMode DrawingMode { get; set; } = TextDrawingMode.CircleWithText;
        public uint TextColor { get; set; } = 0xFF000000;

        public TextSignOverlayElement(TileProviderBase provider, TextRenderer font)
        {
            Provider = provider;
            Font = font;
        }

        public Sign AddSign(string text, Double2 mapPosition, uint color)
        {
            // Uses the same GetPixelOffset call, from Double2.Zero at level 0, that
            // GetSignAtPosition uses for the touched point, so both end up in the same pixel
            // space.
            var sign = new Sign
            {
                Text = text,
                MapPosition = mapPosition,
                PixelPosition = Provider.GetPixelOffset(Double2.Zero, mapPosition, 0),
                Color = color
            };
            Signs.Add(sign);
            return sign;
        }

        /// <summary>The sign drawn at the map point as last rendered, or null.</summary>
        public Sign GetSignAtPosition(Double2 mapSpacePoint, double uiToTilePixelScale)
        {
            if (LastTransform == null || ViewSize.X < 1 || ViewSize.Y < 1)
                return null;

            var point = ToUI(Provider.GetPixelOffset(Double2.Zero, mapSpacePoint, 0));
            // Distance is Euclidean in UI units. A sign 10 right and 10 down from the touch is
            // 14.1 away and counts, being within 18. OrderBy is stable, so when two signs are
            // equally near, the one added first wins.
            return Signs.Select(x => new { Sign = x, Distance = (ToUI(x.PixelPosition) - point).Length() })
                .Where(x => x.Distance <= Radius)
                .OrderBy(x => x.Distance)
                .FirstOrDefault()?.Sign;
        }

        public bool ContainsPoint(Double2 mapSpacePoint, double uiToTilePixelScale, BuildingMap map)
        {
            // Unlike the override below, this overload also requires the element to be Visible.
            return Visible && ContainsPoint(mapSpacePoint, uiToTilePixelScale);
        }

        public override bool ContainsPoint(Double2 mapSpacePoint, double uiToTilePixelScale)
        {
            return GetSignAtPosition(mapSpacePoint, uiToTilePixelScale) != null;
        }

        public override void Dispose()
        {
            // Empties the sign list only; AddSign still works afterwards and the texture renderer
            // is kept.
            Signs.Clear();
        }

        public override void AddTransformedMeshes(Float3x3 transform, List<Colored2DMeshBase> meshes, List<TexturedQuad> quads, ref float depth, IRenderer renderer = null)
        {
            // Stored before the early return, so hit tests get a transform even on frames that
            // draw nothing.
            LastTransform = transform;
            if (ViewSize.X < 1 || ViewSize.Y < 1 || Signs.Count == 0)
                return;

            if (SignRenderer == null)
                SignRenderer = new TextSignRenderer(Font.Renderer.CreateTexture(BitmapFontLoader.GetEmbeddedResource(DotTexture), DotTexture));

            // Clearing the font every frame keeps text from earlier frames from piling up.
            Font.Clear();
            foreach (var sign in Signs)
            {
                Float2 position = transform.TransformCoordinate(sign.PixelPosition);
                // Renderer Y grows upwards and spans 2 units over ViewSize.Y, so this lifts the
                // bubble by Radius UI units. For example, with a height of 600 the shift is 0.06,
                // which is 18 units.
                if (DrawingMode == TextDrawingMode.SignBubble)
                    position.Y += (float)(2 * Radius / ViewSize.Y);

                var ui = ToUI(position);
                // Circle mode adds no text and gives a zero size. Every other mode writes the text
                // centred on the UI point at size 14, and its measured size drives the oval.
                Int2 textSize = DrawingMode == TextDrawingMode.Circle ? new Int2(0, 0) : Font.AddText(sign.Text, new Float2((float)ui.X, (float)ui.Y), TextSize, true, ViewSize);
                switch (DrawingMode)
                {
                    case TextDrawingMode.TextOnly:
                        break;
                    case TextDrawingMode.OvalWithText:
                    case TextDrawingMode.SignBubble:
                        meshes.Add(SignRenderer.DrawOval(ViewSize, position, textSize, sign.Color));
                        break;
                    // Covers Circle and CircleWithText, which is the default mode; both draw a
                    // circle of Radius.
                    default:
                        meshes.Add(SignRenderer.DrawCircle(ViewSize, position, Radius, sign.Color));
                        break;
                }
            }
            // A single text mesh for every sign, added after all the shape meshes.
            meshes.Add(Font.GetDrawingMesh(TextColor));
        }

        Double2 ToUI(Double2 pixelPosition)
        {
            // Reads LastTransform.Value, which throws InvalidOperationException while it is null,
            // so callers check it first.
            return ToUI(LastTransform.Value.TransformCoordinate(pixelPosition));
        }

        /// <summary>From the renderer's -1..1 view coordinates to UI units with 0,0 at the top left.</summary>
        Double2 ToUI(Float2 position)
        {
            // With a view of 400 by 600, position (0,0) maps to (200,300) and (-1,1) maps to
            // (0,0).
            return new Double2((position.X + 1) * 0.5 * ViewSize.X, (1 - position.Y) * 0.5 * ViewSize.Y);
        }
    }
}
