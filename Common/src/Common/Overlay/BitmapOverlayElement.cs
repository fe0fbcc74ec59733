/*
 * Places map-anchored bitmaps on the overlay, each drawn either as a textured quad or by a
 * caller-supplied mesh generator. AddBitmap converts the map position to a level-zero pixel offset
 * once, so each draw only applies the caller's transform to it. On each draw, every element's UI
 * size is divided by ViewSize to get a size in the transformed space. The result becomes a quad
 * centred on the element, or goes to the element's generator. Elements are looked up and removed
 * by ID, and IDs may repeat.
 */
using System;
using System.Collections.Generic;
using Common.DependencyServices;
using Common.Utilities;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Util;
using TileEngine.TileProvider;
using System.Linq;

namespace Common.Overlay
{
    /// <summary>
    /// One anchored item, drawn from BitmapTexture when Generator is null and by calling Generator
    /// otherwise, so only one of the two matters for a given element.
    /// </summary>
    public class BitmapElement
    {
        public int ID;
        /// <summary>
        /// Position in zero-level units, corresponding to maplocation on center of ui.
        /// </summary>
        public Double2 PixelPosition;
        public Texture BitmapTexture;
        public Double2 UISize;
        public Action<Float2, Float2, List<Colored2DMeshBase>> Generator;
    }

    public class BitmapOverlayElement : OverlayElementBase
    {
        public List<BitmapElement> bitmaps = new List<BitmapElement>();
        public TileProviderBase provider;
        private IRenderer Renderer;

        public BitmapOverlayElement(TileProviderBase provider, IRenderer renderer)
        {
            Renderer = renderer;
            this.provider = provider;
            ScaleWithZoom = true;
        }

        /// <summary>
        /// The id is not checked for uniqueness, so several elements can share one, including the
        /// default 0.
        /// </summary>
        public void AddBitmap(Double2 mapPosition, Texture bitmapTexture, Double2 uisize, int id = 0)
        {
            BitmapElement bitmap = new BitmapElement
            {
                ID = id,
                PixelPosition = provider.GetPixelOffset(Double2.Zero, mapPosition, 0),
                BitmapTexture = bitmapTexture,
                UISize = uisize
            };
            bitmaps.Add(bitmap);
        }

        public void AddBitmap(Double2 mapPosition, Action<Float2, Float2, List<Colored2DMeshBase>> generator, Double2 uisize, int id = 0)
        {
            BitmapElement bitmap = new BitmapElement
            {
                ID = id,
                PixelPosition = provider.GetPixelOffset(Double2.Zero, mapPosition, 0),
                Generator = generator,
                UISize = uisize
            };
            bitmaps.Add(bitmap);
        }

        public BitmapElement GetBitmap(int id)
        {
            // Returns the first element added with this id, or null when none matches.
            return bitmaps.FirstOrDefault((x) => x.ID == id);
        }

        public void RemoveBitmap(int id)
        {
            // Removes every element sharing the id, so elements all left at the default id 0
            // disappear together.
            bitmaps.RemoveAll((x) => x.ID == id);
        }

        public void ClearBitmaps()
        {
            bitmaps.Clear();
        }

        public override void Dispose()
        {
        }

        public override bool ContainsPoint(Double2 mapSpacePoint, double uiToTilePixelScale)
        {
            return false;
        }

        public override void AddTransformedMeshes(Float3x3 transform, List<Colored2DMeshBase> meshes, List<TexturedQuad> quads, ref float depth, IRenderer renderer = null)
        {
            // Clamps ViewSize to at least 1 on each axis and writes the value back to the shared
            // field, so the divisions below never divide by zero.
            if (ViewSize.X < 1)
                ViewSize.X = 1;
            if (ViewSize.Y < 1)
                ViewSize.Y = 1;

            foreach (BitmapElement element in bitmaps)
            {
                Float2 position = transform.TransformCoordinate(element.PixelPosition);
                // UISize is divided by the view size in pixels, so a (64, 32) size in a 640 x 480
                // view gives (0.1, 0.0667).
                Float2 uisize = new Float2((float)(element.UISize.X / ViewSize.X), (float)(element.UISize.Y / ViewSize.Y));

                if (element.Generator == null)
                {
                    // The corners sit at position plus and minus uisize, so uisize acts as a
                    // half-extent and the quad spans twice that size around the anchor; the UVs 0
                    // to 1 map the whole texture onto it.
                    Float2 upperCorner = position + uisize;
                    Float2 lowerCorner = position - uisize;

                    quads.Add(new TexturedQuad
                    {
                        x1 = upperCorner.X,
                        y1 = upperCorner.Y,
                        x2 = lowerCorner.X,
                        y2 = lowerCorner.Y,
                        u1 = 0.0f,
                        v1 = 0.0f,
                        u2 = 1.0f,
                        v2 = 1.0f,
                        texture = element.BitmapTexture
                    });
                }
                else
                {
                    // The generator gets the transformed centre and the same half-extent, and
                    // appends its own meshes to the shared list; depth is not touched for either
                    // kind of element.
                    element.Generator(position, uisize, meshes);
                }
            }
        }
    }
}
