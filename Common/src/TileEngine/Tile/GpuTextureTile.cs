/*
 * A tile whose image is a GPU texture drawn as one textured quad. Split children reuse their
 * parent's texture through a cropped and re-mapped quad instead of loading their own. The parent
 * counts its children and stays locked while any exist, so its texture is kept until the last
 * child is gone.
 */
using System;
using System.IO;
using System.Linq;
using TileEngine.Tile;
using TileEngine.Base;
using TileEngine.RenderAlgorithms;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;

namespace TileEngine.Tile
{
	class GpuTextureTile : TileBase
	{
		private double Alpha { get; set; } = 1.0;
		public Transformable Transform = new Transformable();
		private TextureManager textureManager;

		public override string ToString()
		{
			// Split children print their own hash followed by the source tile's hash in
			// parentheses.
			if (OriginatingTile == null)
				return TileHash;
			return TileHash + "(" + OriginatingTile.TileHash + ")";
		}

		private uint ChildReferences { get; set; }
		public bool Locked { get; set; }

		public GpuTextureTile(Double3 position, int tileSize) : base(position, tileSize)
		{
			
		}

		public TexturedQuad GetClipSpaceQuad(float scale, float pixelOffsetX, float pixelOffsetY, int screenWidth, int screenHeight)
		{
			var q = Clone(Quad);

			// Pixel positions are mapped into the -1 to 1 clip range, and Y is flipped so
			// screen-down becomes clip-down. Example: on an 800-pixel-wide screen with scale 256
			// and offset 0, x1 = 0 maps to -1 and x2 = 1 maps to 256/800*2-1 = -0.36.
			q.x1 = (q.x1 * scale + pixelOffsetX) /  screenWidth * 2  - 1;
			q.x2 = (q.x2 * scale + pixelOffsetX) /  screenWidth * 2  - 1;
			q.y1 = 1 - (q.y1 * scale + pixelOffsetY) / screenHeight * 2;
			q.y2 = 1 - (q.y2 * scale + pixelOffsetY) / screenHeight * 2;
			return q;
		}
		public TexturedQuad Quad { get; set; }

		public void SetBitmap(MemoryStream bitmapData, string url, TextureManager texman)
		{
			// The texture manager is stored so that Dispose can hand the texture back to it later.
			textureManager = texman;
			var texture = texman.CreateTexture(bitmapData, url);

			// The quad's size is the texture size divided by TileSize, so an edge texture narrower
			// than a full tile covers less than one unit.
			Quad = new TexturedQuad
			{
				texture = texture,
				x1 = 0,
				x2 = (float)texture.Width / (float)TileSize,
				y1 = 0,
				y2 = (float)texture.Height / (float)TileSize,
				u1 = 0f,
				v1 = 0f,
				u2 = 1f,
				v2 = 1f
			};
		}

		public override void Dispose()
		{
			// Disposing a child only releases its reference on the parent and unlocks the parent
			// when the count reaches zero; the parent itself is not disposed by this call.
			if (OriginatingTile != this)        // child being disposed
			{
				// free parent tile
				var p = (GpuTextureTile)OriginatingTile;
				p.ChildReferences--;
				if (p.ChildReferences == 0)
					p.Locked = false;
			}
			// Only a tile that owns its texture, has no children and is unlocked gives its texture
			// back for disposal.
			if (OriginatingTile == this && ChildReferences == 0 && !Locked)     // Don't dispose tiles that have children
			{
				if (Quad.texture != null && textureManager != null)
					textureManager.SetForDisposal(Quad.texture);
				Quad = new TexturedQuad();
				
				base.Dispose();
			}
		}

		public override TileBase MergeTiles(TileBase t11, TileBase t12, TileBase t21, TileBase t22)
		{
			throw new NotSupportedException();
		}

		public override TileBase CreateChild(Double3 position)
		{
			var child = new GpuTextureTile(position, TileSize);
			var parent = OriginatingTile as GpuTextureTile;
			// The crop is computed against the originating tile, which owns the texture.
			var q = Clone(parent.Quad);
			// how deep is child from parent
			var dLevel = (int)position.Z - parent.Level;
			// new tile position - parent position *2^(delta)
			var dPos = new Double2(((int)position.X) - (((int)parent.Position.X) << dLevel), ((int)position.Y) - (((int)parent.Position.Y) << dLevel));
			// 1/Relative size difference between parent and child
			var relSize = 1.0 / (1 << dLevel);

			var posWidth = q.x2 - q.x1;
			var posHeight = q.y2 - q.y1;

			// calculate bounding box
			q.x2 = (float)Math.Min(posWidth / relSize - dPos.X, 1);	// Crop on right side
			q.y2 = (float)Math.Min(posHeight / relSize - dPos.Y, 1);  // Crop on bottom
			
			// When the child lies past the texture's edge, x2 can become negative. Clamping x1
			// keeps the quad from inverting and leaves it with zero width.
			q.x1 = Math.Min(q.x1, q.x2);	// make sure the aspect is preserved
			q.y1 = Math.Min(q.y1, q.y2);

			// Continuing the example, u runs from 0.5 to 1.0 for a full parent. For width 0.6 it
			// runs from 0.5/0.6 ≈ 0.83 to 1.2*0.5/0.6 = 1.0.
			q.u1 = (float)(dPos.X * relSize) / posWidth;           // shift left edge of texture
			q.u2 = (float)((dPos.X + q.x2)*relSize) / posWidth;         // shift right edge of texture
			q.v1 = (float)(dPos.Y * relSize) / posHeight;
			q.v2 = (float)((dPos.Y + q.y2) * relSize) / posHeight;

			child.Quad = q;
			child.OriginatingTile = parent;
			parent.ChildReferences ++;
			parent.Locked = true;

			// Marking the child temporary lets a real loaded tile replace it, and makes the map
			// keep requesting that cell.
			child.IsTemporary = true;

			child.SmoothTiles = SmoothTiles;
			
			return child;
		}
		private TexturedQuad Clone(TexturedQuad q)
		{
			// Fields are copied into a new quad so that edits to the copy never reach the source
			// quad.
			var clone = new TexturedQuad
			{
				texture = q.texture,
				u1 = q.u1,
				u2 = q.u2,
				v1 = q.v1,
				v2 = q.v2,
				x1 = q.x1,
				x2 = q.x2,
				y1 = q.y1,
				y2 = q.y2
			};
			return clone;
		}

	}
}
