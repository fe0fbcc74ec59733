// Replacement for the maker's 2D geometry library: vectors, a 2D affine matrix (row vectors), boxes and polygon tools.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calbedex.Shared.Geometry2D
{
	public struct Double2
	{
		public double X, Y;

		public Double2(double x, double y) { X = x; Y = y; }

		public static readonly Double2 Zero = new Double2(0, 0);

		public Double2 XY => this;

		public double Length() => Math.Sqrt(X * X + Y * Y);

		public double Dist(Double2 o) => (this - o).Length();

		/// <summary>Squared distance between a and b.</summary>
		public static double LengthSq(Double2 a, Double2 b) => (a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y);

		public static Double2 operator +(Double2 a, Double2 b) => new Double2(a.X + b.X, a.Y + b.Y);
		public static Double2 operator -(Double2 a, Double2 b) => new Double2(a.X - b.X, a.Y - b.Y);
		public static Double2 operator *(Double2 a, double s) => new Double2(a.X * s, a.Y * s);

		public override string ToString() => FormattableString.Invariant($"({X}, {Y})");
	}

	public struct Float2
	{
		public float X, Y;

		public Float2(float x, float y) { X = x; Y = y; }

		public Float2(Double2 d) { X = (float)d.X; Y = (float)d.Y; }

		public static readonly Float2 Zero = new Float2(0, 0);

		public float Dist(Float2 o) => (float)Math.Sqrt((X - o.X) * (X - o.X) + (Y - o.Y) * (Y - o.Y));

		public Double2 ToDouble2() => new Double2(X, Y);

		public static Float2 operator +(Float2 a, Float2 b) => new Float2(a.X + b.X, a.Y + b.Y);
		public static Float2 operator -(Float2 a, Float2 b) => new Float2(a.X - b.X, a.Y - b.Y);
		public static Float2 operator *(Float2 a, float s) => new Float2(a.X * s, a.Y * s);
		public static Float2 operator *(Float2 a, double s) => new Float2((float)(a.X * s), (float)(a.Y * s));
	}

	/// <summary>2D affine transform for row vectors: (x, y, 1) * M; the third row holds the translation, and A * B applies A first.</summary>
	public struct Float3x3
	{
		public float M11, M12, M13, M21, M22, M23, M31, M32, M33;

		public Float3x3(float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33)
		{
			M11 = m11; M12 = m12; M13 = m13;
			M21 = m21; M22 = m22; M23 = m23;
			M31 = m31; M32 = m32; M33 = m33;
		}

		public static readonly Float3x3 Identity = new Float3x3(1, 0, 0, 0, 1, 0, 0, 0, 1);

		public static Float3x3 CreateTranslation(Float2 t) => new Float3x3(1, 0, 0, 0, 1, 0, t.X, t.Y, 1);

		public static Float3x3 CreateScaling(Float2 s) => new Float3x3(s.X, 0, 0, 0, s.Y, 0, 0, 0, 1);

		/// <summary>Counter-clockwise rotation by angle radians.</summary>
		public static Float3x3 CreateRotation(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return new Float3x3(c, s, 0, -s, c, 0, 0, 0, 1);
		}

		public static Float3x3 operator *(Float3x3 a, Float3x3 b)
		{
			var x = a.ToArray();
			var y = b.ToArray();
			var r = new float[9];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					r[i * 3 + j] = x[i * 3] * y[j] + x[i * 3 + 1] * y[3 + j] + x[i * 3 + 2] * y[6 + j];
			return new Float3x3(r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8]);
		}

		public Float2 TransformCoordinate(Double2 p)
		{
			double x = p.X * M11 + p.Y * M21 + M31;
			double y = p.X * M12 + p.Y * M22 + M32;
			double w = p.X * M13 + p.Y * M23 + M33;
			return new Float2((float)(x / w), (float)(y / w));
		}

		/// <summary>The nine elements row by row.</summary>
		public float[] ToArray() => new[] { M11, M12, M13, M21, M22, M23, M31, M32, M33 };

		/// <summary>The same matrix as OpenTK's row-major Matrix3.</summary>
		public OpenTK.Matrix3 ToMatrix() => new OpenTK.Matrix3(M11, M12, M13, M21, M22, M23, M31, M32, M33);
	}

	/// <summary>Axis-aligned 2D box; a new box is empty and grows through Update.</summary>
	public class AABS
	{
		public Double2 Min = new Double2(double.PositiveInfinity, double.PositiveInfinity);
		public Double2 Max = new Double2(double.NegativeInfinity, double.NegativeInfinity);

		public AABS() { }

		public AABS(Double2 min, Double2 max) { Min = min; Max = max; }

		public Double2 Center => (Min + Max) * 0.5;

		public Double2 Size => Max - Min;

		public void Update(Double2 p)
		{
			Min = new Double2(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y));
			Max = new Double2(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y));
		}

		public void Update(IEnumerable<Double2> points)
		{
			foreach (var p in points)
				Update(p);
		}

		public bool Intersects(AABS o) => Min.X <= o.Max.X && o.Min.X <= Max.X && Min.Y <= o.Max.Y && o.Min.Y <= Max.Y;
	}

	public static class Tools2D
	{
		/// <summary>Signed area: positive for a counter-clockwise polygon.</summary>
		public static double Area2D(List<Double2> poly)
		{
			double a = 0;
			for (int i = 0; i < poly.Count; i++)
			{
				var p = poly[i];
				var q = poly[(i + 1) % poly.Count];
				a += p.X * q.Y - q.X * p.Y;
			}
			return a / 2;
		}

		/// <summary>Whether p lies inside the polygon (even-odd rule).</summary>
		public static bool PointPolygonIntersection(Double2 p, List<Double2> poly)
		{
			bool inside = false;
			for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
			{
				var a = poly[i];
				var b = poly[j];
				if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
					inside = !inside;
			}
			return inside;
		}

		/// <summary>The point where segments a0-a1 and b0-b1 cross, or null.</summary>
		public static Double2? LineSegmentLineSegmentIntersection(Double2 a0, Double2 a1, Double2 b0, Double2 b1)
		{
			var r = a1 - a0;
			var s = b1 - b0;
			double d = r.X * s.Y - r.Y * s.X;
			if (d == 0)
				return null;
			var q = b0 - a0;
			double t = (q.X * s.Y - q.Y * s.X) / d;
			double u = (q.X * r.Y - q.Y * r.X) / d;
			if (t < 0 || t > 1 || u < 0 || u > 1)
				return null;
			return a0 + r * t;
		}

		internal static double Cross(Double2 o, Double2 a, Double2 b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
	}

	public static class Geometry2DUtils
	{
		/// <summary>Convex hull, counter-clockwise; points closer than tolerance to a hull edge are dropped.</summary>
		public static List<Double2> GetConvexHull(List<Double2> points, double tolerance)
		{
			var pts = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
			if (pts.Count < 3)
				return pts;
			var hull = new List<Double2>();
			for (int pass = 0; pass < 2; pass++)
			{
				int start = hull.Count;
				foreach (var p in pts)
				{
					while (hull.Count >= start + 2
						&& Tools2D.Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= tolerance * hull[hull.Count - 2].Dist(p))
						hull.RemoveAt(hull.Count - 1);
					hull.Add(p);
				}
				hull.RemoveAt(hull.Count - 1);
				pts.Reverse();
			}
			return hull;
		}
	}

	public static class Mesher2DLibTess
	{
		/// <summary>Triangulates each simple polygon contour by ear clipping; three indices a triangle, counted over the contours in order.</summary>
		public static int[] Triangulate(List<List<Double2>> contours)
		{
			var result = new List<int>();
			int offset = 0;
			foreach (var contour in contours)
			{
				var idx = Enumerable.Range(0, contour.Count).ToList();
				if (Tools2D.Area2D(contour) < 0)
					idx.Reverse();
				while (idx.Count > 3)
				{
					int n = idx.Count, ear = -1;
					for (int i = 0; i < n && ear < 0; i++)
					{
						Double2 a = contour[idx[(i + n - 1) % n]], b = contour[idx[i]], c = contour[idx[(i + 1) % n]];
						if (Tools2D.Cross(a, b, c) <= 0)
							continue;
						var tri = new List<Double2> { a, b, c };
						if (!idx.Where((k, j) => j != i && j != (i + 1) % n && j != (i + n - 1) % n).Any(k => Tools2D.PointPolygonIntersection(contour[k], tri)))
							ear = i;
					}
					if (ear < 0)
						ear = 0;
					result.AddRange(new[] { idx[(ear + n - 1) % n], idx[ear], idx[(ear + 1) % n] }.Select(k => k + offset));
					idx.RemoveAt(ear);
				}
				if (idx.Count == 3)
					result.AddRange(idx.Select(k => k + offset));
				offset += contour.Count;
			}
			return result.ToArray();
		}
	}
}
