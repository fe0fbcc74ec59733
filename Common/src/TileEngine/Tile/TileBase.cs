/*
 * Base for map tiles addressed by x, y and level, with the level stored in the Z coordinate.
 * OriginatingTile links a derived tile to the tile whose data it borrows, and a tile with no link
 * is its own origin. Split creates the children at a finer level through CreateChild, and TileHash
 * gives the string key used by the map.
 */
using Calbedex.Shared.Geometry3D;
using System;
using System.Collections.Generic;
using Calbedex.Shared.Geometry2D;
using System.Diagnostics.Contracts;
using Common.DependencyServices;
using TileEngine.Core.TileReplacementStrategy;

namespace TileEngine.Tile
{
	public abstract class TileBase : IDisposable
	{
		protected Double3 _position;
		protected TileBase _originatingTile;

		public bool IsTemporary;
		public bool IsMissing;

		public TileReplacementDataBase TileReplacementData;
		
		public bool SmoothTiles;

		public int Level { get { return (int)_position.Z; } }
		public Double3 Position3D { get { return _position; } }
		public Double2 Position { get { return new Double2(_position.X, _position.Y); } }
		public TileBase OriginatingTile { get
			{
				// A null link means the tile is its own origin.
				if (_originatingTile == null)
					return this;
				return _originatingTile;
			}
			set { _originatingTile = value; }
		}
		public TileBase OriginatingTileRecursive
		{
			get
			{
				var originatingTile = this;
				// The loop follows the links until it reaches a tile that is its own origin.
				while (originatingTile != originatingTile.OriginatingTile)
					originatingTile = originatingTile.OriginatingTile;
				return originatingTile;
			}
		}
		public int TileSize { get; }


		/// <summary>
		/// Merged tiles come from a finer origin and split tiles from a coarser one; both must be
		/// temporary and have a separate origin.
		/// </summary>
		public bool IsMerged { get { return IsTemporary && OriginatingTile != this && Level < OriginatingTile.Level; } }	// True if this tile is crated from hi-res parents
		public bool IsSplitted { get { return IsTemporary && OriginatingTile != this && Level > OriginatingTile.Level; } }  // True if this tile is crated from low-res parents

		public TileBase(Double3 position, int tileSize)
		{
			_position = position;
			TileSize = tileSize;
		}

		public abstract TileBase MergeTiles(TileBase t11, TileBase t12, TileBase t21, TileBase t22);

		public List<TileBase> Split(UInt32 toLevel)
		{
			// Splitting to the same level or to a coarser one throws.
			if (toLevel <= Level)
				throw new ArgumentException("split: toLevel is smaller or equal to this.level");
			var tiles = new List<TileBase>();
			var levelDiff = toLevel - Level;		// How many levels do we need to split on
			// Example: a tile at (3,5) on level 2 split to level 4 has levelDiff 2 and size 4.
			// That gives 16 children with x from 12 to 15 and y from 20 to 23.
			var size = (uint)Math.Pow(2, levelDiff);		// How many child tiles will it be creating

			for (var x = 0; x < size; x++)
			{
				for (var y = 0; y < size; y++)
				{
					// The OR acts as addition because the shift clears the low bits and x and y
					// stay below size.
					var childPosition = new Double3((int)Position.X << (int)levelDiff | x,	// child position is: parent position + step on this level
													(int)Position.Y << (int)levelDiff | y,
													toLevel);
					var newChild = CreateChild(childPosition);
					tiles.Add(newChild);
				}
			}
			return tiles;
		}

		public abstract TileBase CreateChild(Double3 childPosition);

		public string TileHash
		{
			get { return GetTileHash((int)Position.X, (int)Position.Y, Level); }
		}

		public static string GetTileHash(int x, int y, int level)
		{
			// Example: x 3, y 5 and level 2 give the key "2-3-5".
			return level + "-" + x + "-" + y;
		}        

		public bool IntersectsBBox(AABS bbox)
		{
			// TileSpace --- TileCoordinates
			var tileBbox = new AABS() { Min = Position, Max=Position + new Double2(1,1) };
			return bbox.Intersects(tileBbox);
		}

		/// <summary>
		/// By default disposal does nothing; subclasses release their own resources.
		/// </summary>
		public virtual void Dispose() { }
	}
}
