/*
 * Defines plain data holders for drawing. An abstract disposable Texture fixes its width, height
 * and source string at construction. Colored mesh types share topology, colour, line width,
 * optional depth and texture. One variant adds vertex and texture-coordinate arrays; an abstract
 * disposable variant adds an optional Float3x3 transform. Mesh3D carries 3D vertices with optional
 * texture coordinates and a repeat flag.
 */
using System;
using Xamarin.Forms;

namespace Common.DependencyServices
{
	public abstract class Texture : IDisposable
	{
		private string _Source;

		private int _Width;

		private int _Height;

		/// <summary>
		/// Size and source cannot change after construction, and each subclass supplies Dispose.
		/// </summary>
		protected Texture (int width, int height, string source)
		{
			this._Width = width;
			this._Height = height;
			this._Source = source;
		}

		public int Width {
			get {
				return this._Width;
			}
		}

		public int Height {
			get {
				return this._Height;
			}
		}

		public string Source {
			get {
				return this._Source;
			}
		}

		public abstract void Dispose ();
	}

	public class Colored2DMeshBase
	{
		public enum PrimitiveTopology
		{
			Triangles,
			Lines,
			Points,
			/// <summary>
			/// Trinalges is an alias with the same value as Triangles, so the two compare equal.
			/// </summary>
			Trinalges = Triangles
		}

		public PrimitiveTopology Topology;

		public uint Color;

		public float LineWidth = 1f;

		public float? Depth;

		public Texture Texture;
	}

	public class Colored2DMesh : Colored2DMeshBase
	{
		public Calbedex.Shared.Geometry2D.Float2[] TriangleVertices;

		public Calbedex.Shared.Geometry2D.Float2[] TextureCoords;
	}

	public abstract class Colored2DMeshGPU : Colored2DMeshBase, IDisposable
	{
		public Calbedex.Shared.Geometry2D.Float3x3? Transform;

		public abstract void Dispose ();
	}

	public class Mesh3D
	{
		public enum PrimitiveTopology
		{
			Triangles,
			Lines,
			Points,
			/// <summary>
			/// The List names alias the first three values, so either spelling selects the same
			/// topology.
			/// </summary>
			TriangleList = Triangles,
			LineList = Lines,
			PointList = Points
		}

		public PrimitiveTopology Topology;

		public uint Color;

		public Calbedex.Shared.Geometry3D.Float3[] Vertices;

		public float LineWidth = 1f;

		public Texture Texture = null;
		public Calbedex.Shared.Geometry2D.Float2[] TextureCoords = null;
		public bool RepeatTexture = false;
	}
}
