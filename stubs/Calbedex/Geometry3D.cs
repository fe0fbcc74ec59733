// Replacement for the maker's 3D geometry library: vectors, row-vector 4x4 matrices, GL-style right-handed viewing, planes.
using System;
using System.Globalization;
using System.Linq;
using Calbedex.Shared.Geometry2D;

namespace Calbedex.Shared.Geometry3D
{
	public struct Double3
	{
		public double X, Y, Z;

		public Double3(double x, double y, double z) { X = x; Y = y; Z = z; }

		public static readonly Double3 Zero = new Double3(0, 0, 0);

		public Double2 XY => new Double2(X, Y);
		public Double2 XZ => new Double2(X, Z);
		public Double3 XYZ => this;

		public double Length() => Math.Sqrt(Dot(this, this));

		public double Dist(Double3 o) => (this - o).Length();

		public double Dot(Double3 b) => Dot(this, b);

		/// <summary>Normalizes this vector in place and returns it.</summary>
		public Double3 Normalize()
		{
			this = this * (1 / Length());
			return this;
		}

		public static Double3 Normalize(Double3 a) => a.Normalize();

		public static double Dot(Double3 a, Double3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

		public static Double3 Cross(Double3 a, Double3 b) => new Double3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

		public static Double3 Lerp(Double3 a, Double3 b, double t) => a + (b - a) * t;

		/// <summary>Three numbers separated by spaces or commas, invariant culture.</summary>
		public static Double3 Parse(string s)
		{
			var v = Numbers.Parse(s);
			return new Double3(v[0], v[1], v[2]);
		}

		public static Double3 operator +(Double3 a, Double3 b) => new Double3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Double3 operator -(Double3 a, Double3 b) => new Double3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Double3 operator -(Double3 a) => new Double3(-a.X, -a.Y, -a.Z);
		public static Double3 operator *(Double3 a, double s) => new Double3(a.X * s, a.Y * s, a.Z * s);

		public override string ToString() => FormattableString.Invariant($"({X}, {Y}, {Z})");
	}

	public struct Float3
	{
		public float X, Y, Z;

		public Float3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public static readonly Float3 Zero = new Float3(0, 0, 0);

		public Float2 XY => new Float2(X, Y);
		public Float2 XZ => new Float2(X, Z);

		public float Length() => (float)Math.Sqrt(Dot(this));

		public float Dist(Float3 o) => (this - o).Length();

		public float Dot(Float3 b) => X * b.X + Y * b.Y + Z * b.Z;

		/// <summary>Normalizes this vector in place and returns it.</summary>
		public Float3 Normalize()
		{
			this = this * (1 / Length());
			return this;
		}

		public static Float3 Normalize(Float3 a) => a.Normalize();

		public static Float3 Cross(Float3 a, Float3 b) => new Float3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

		public static Float3 Min(Float3 a, Float3 b) => new Float3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));

		public static Float3 Max(Float3 a, Float3 b) => new Float3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));

		/// <summary>Three numbers separated by spaces or commas, invariant culture.</summary>
		public static Float3 Parse(string s)
		{
			var v = Numbers.Parse(s);
			return new Float3((float)v[0], (float)v[1], (float)v[2]);
		}

		public static Float3 operator +(Float3 a, Float3 b) => new Float3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Float3 operator -(Float3 a, Float3 b) => new Float3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Float3 operator *(Float3 a, float s) => new Float3(a.X * s, a.Y * s, a.Z * s);
		public static Float3 operator *(float s, Float3 a) => a * s;
	}

	/// <summary>Four numbers, such as a quaternion (X, Y, Z, W).</summary>
	public struct Double4
	{
		public double X, Y, Z, W;

		public Double4(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }
	}

	/// <summary>Four numbers, such as a plane n.p + W = 0 with normal XYZ, or a colour.</summary>
	public struct Float4
	{
		public float X, Y, Z, W;

		public Float4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

		public Float4(Float3 v, float w) : this(v.X, v.Y, v.Z, w) { }

		public static readonly Float4 Zero = new Float4(0, 0, 0, 0);

		public Float3 XYZ => new Float3(X, Y, Z);

		public static Float4 operator +(Float4 a, Float4 b) => new Float4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
		public static Float4 operator -(Float4 a) => new Float4(-a.X, -a.Y, -a.Z, -a.W);
		public static bool operator ==(Float4 a, Float4 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W;
		public static bool operator !=(Float4 a, Float4 b) => !(a == b);
		public override bool Equals(object o) => o is Float4 f && f == this;
		public override int GetHashCode() => (X, Y, Z, W).GetHashCode();
	}

	/// <summary>4x4 matrix for row vectors: p * M, the fourth row holds the translation, and A * B applies A first.</summary>
	public struct Double4x4
	{
		public double M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public Double4x4(double m11, double m12, double m13, double m14, double m21, double m22, double m23, double m24,
			double m31, double m32, double m33, double m34, double m41, double m42, double m43, double m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}

		public static readonly Double4x4 Identity = FromArray(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

		/// <summary>Sixteen elements row by row.</summary>
		public static Double4x4 FromArray(double[] a) =>
			new Double4x4(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9], a[10], a[11], a[12], a[13], a[14], a[15]);

		/// <summary>The same matrix as OpenTK's row-major Matrix4.</summary>
		public OpenTK.Matrix4 ToMatrix() => new Float4x4(this).ToMatrix();

		internal double[] ToArray() => new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };

		public static Double4x4 CreateTranslation(Double3 t) =>
			new Double4x4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, t.X, t.Y, t.Z, 1);

		public static Double4x4 CreateScaling(Double3 s) =>
			new Double4x4(s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1);

		/// <summary>Right-handed rotation by angle radians about Y.</summary>
		public static Double4x4 CreateRotationY(double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			return new Double4x4(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
		}

		/// <summary>Right-handed rotation by angle radians about Z.</summary>
		public static Double4x4 CreateRotationZ(double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			return new Double4x4(c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
		}

		/// <summary>Right-handed rotation by angle radians about axis.</summary>
		public static Double4x4 CreateAxisRotation(double angle, Double3 axis)
		{
			axis = Double3.Normalize(axis);
			double x = axis.X, y = axis.Y, z = axis.Z, c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
			return new Double4x4(
				t * x * x + c, t * x * y + s * z, t * x * z - s * y, 0,
				t * x * y - s * z, t * y * y + c, t * y * z + s * x, 0,
				t * x * z + s * y, t * y * z - s * x, t * z * z + c, 0,
				0, 0, 0, 1);
		}

		/// <summary>Rotation of the unit quaternion (X, Y, Z, W).</summary>
		public static Double4x4 CreateRotationQuaternion(Double4 q)
		{
			double x = q.X, y = q.Y, z = q.Z, w = q.W;
			return new Double4x4(
				1 - 2 * (y * y + z * z), 2 * (x * y + z * w), 2 * (x * z - y * w), 0,
				2 * (x * y - z * w), 1 - 2 * (x * x + z * z), 2 * (y * z + x * w), 0,
				2 * (x * z + y * w), 2 * (y * z - x * w), 1 - 2 * (x * x + y * y), 0,
				0, 0, 0, 1);
		}

		public static Double4x4 operator *(Double4x4 a, Double4x4 b) => FromArray(Matrix.Multiply(a.ToArray(), b.ToArray()));

		public static Double4x4 Invert(Double4x4 m) => FromArray(Matrix.Invert(m.ToArray()));

		/// <summary>Transforms the point (p, 1) and divides by w.</summary>
		public Double3 TransformCoordinate(Double3 p)
		{
			double w = p.X * M14 + p.Y * M24 + p.Z * M34 + M44;
			return new Double3(
				(p.X * M11 + p.Y * M21 + p.Z * M31 + M41) / w,
				(p.X * M12 + p.Y * M22 + p.Z * M32 + M42) / w,
				(p.X * M13 + p.Y * M23 + p.Z * M33 + M43) / w);
		}

		public static bool operator ==(Double4x4 a, Double4x4 b) => a.ToArray().SequenceEqual(b.ToArray());
		public static bool operator !=(Double4x4 a, Double4x4 b) => !(a == b);
		public override bool Equals(object o) => o is Double4x4 m && m == this;
		public override int GetHashCode() => (M11, M22, M33, M41, M42, M43).GetHashCode();
	}

	/// <summary>Single-precision twin of Double4x4 (row vectors, translation in the fourth row).</summary>
	public struct Float4x4
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public Float4x4(Double4x4 m)
		{
			var a = m.ToArray();
			M11 = (float)a[0]; M12 = (float)a[1]; M13 = (float)a[2]; M14 = (float)a[3];
			M21 = (float)a[4]; M22 = (float)a[5]; M23 = (float)a[6]; M24 = (float)a[7];
			M31 = (float)a[8]; M32 = (float)a[9]; M33 = (float)a[10]; M34 = (float)a[11];
			M41 = (float)a[12]; M42 = (float)a[13]; M43 = (float)a[14]; M44 = (float)a[15];
		}

		/// <summary>The same matrix as OpenTK's row-major Matrix4.</summary>
		public OpenTK.Matrix4 ToMatrix() => new OpenTK.Matrix4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);

		Double4x4 ToDouble() => new Double4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);

		static Double3 D(Float3 v) => new Double3(v.X, v.Y, v.Z);

		public static readonly Float4x4 Identity = new Float4x4(Double4x4.Identity);

		public static Float4x4 CreateTranslation(Float3 t) => new Float4x4(Double4x4.CreateTranslation(D(t)));

		public static Float4x4 CreateScaling(Float3 s) => new Float4x4(Double4x4.CreateScaling(D(s)));

		public static Float4x4 CreateRotationY(float angle) => new Float4x4(Double4x4.CreateRotationY(angle));

		public static Float4x4 CreateAxisRotation(float angle, Float3 axis) => new Float4x4(Double4x4.CreateAxisRotation(angle, D(axis)));

		public static Float4x4 operator *(Float4x4 a, Float4x4 b) => new Float4x4(a.ToDouble() * b.ToDouble());

		public static Float4x4 Invert(Float4x4 m) => new Float4x4(Double4x4.Invert(m.ToDouble()));

		public Float3 TransformCoordinate(Float3 p)
		{
			var r = ToDouble().TransformCoordinate(D(p));
			return new Float3((float)r.X, (float)r.Y, (float)r.Z);
		}
	}

	/// <summary>The plane of points p with Normal . p = D.</summary>
	public class PlaneD
	{
		public Double3 Normal;
		public double D;

		public PlaneD(Double3 normal, double d) { Normal = normal; D = d; }
	}

	public static class Tools3D
	{
		/// <summary>Where the ray from origin along dir meets the plane; false when it runs parallel or the plane lies behind.</summary>
		public static bool RayPlaneIntersection(Double3 dir, Double3 origin, PlaneD plane, out Double3 hit)
		{
			hit = Double3.Zero;
			double denom = Double3.Dot(plane.Normal, dir);
			if (Math.Abs(denom) < 1e-12)
				return false;
			double t = (plane.D - Double3.Dot(plane.Normal, origin)) / denom;
			if (t < 0)
				return false;
			hit = origin + dir * t;
			return true;
		}
	}

	/// <summary>Right-handed view and OpenGL-style projection: the camera looks along -Z and NDC z runs from -1 at near to 1 at far.</summary>
	public static class Viewing
	{
		public static double FovToZoom(double fov) => 1 / Math.Tan(fov / 2);

		public static double ZoomToFov(double zoom) => 2 * Math.Atan(1 / zoom);

		public static Double4x4 ProjectionFOV(double aspect, double zoomY, double near, double far) =>
			new Double4x4(
				zoomY / aspect, 0, 0, 0,
				0, zoomY, 0, 0,
				0, 0, (far + near) / (near - far), -1,
				0, 0, 2 * far * near / (near - far), 0);

		public static Double4x4 LookAt(Double3 eye, Double3 target) => LookAt(eye, target, new Double3(0, 1, 0));

		public static Double4x4 LookAt(Double3 eye, Double3 target, Double3 up)
		{
			var z = Double3.Normalize(eye - target);
			var x = Double3.Normalize(Double3.Cross(up, z));
			var y = Double3.Cross(z, x);
			return new Double4x4(
				x.X, y.X, z.X, 0,
				x.Y, y.Y, z.Y, 0,
				x.Z, y.Z, z.Z, 0,
				-x.Dot(eye), -y.Dot(eye), -z.Dot(eye), 1);
		}
	}

	static class Numbers
	{
		public static double[] Parse(string s) =>
			s.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
	}

	static class Matrix
	{
		public static double[] Multiply(double[] a, double[] b)
		{
			var r = new double[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
			return r;
		}

		/// <summary>Gauss-Jordan elimination with partial pivoting.</summary>
		public static double[] Invert(double[] m)
		{
			var a = (double[])m.Clone();
			var r = new double[16];
			for (int i = 0; i < 4; i++)
				r[i * 5] = 1;
			for (int c = 0; c < 4; c++)
			{
				int p = c;
				for (int i = c + 1; i < 4; i++)
					if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c]))
						p = i;
				for (int j = 0; j < 4; j++)
				{
					(a[c * 4 + j], a[p * 4 + j]) = (a[p * 4 + j], a[c * 4 + j]);
					(r[c * 4 + j], r[p * 4 + j]) = (r[p * 4 + j], r[c * 4 + j]);
				}
				double d = a[c * 4 + c];
				for (int j = 0; j < 4; j++)
				{
					a[c * 4 + j] /= d;
					r[c * 4 + j] /= d;
				}
				for (int i = 0; i < 4; i++)
				{
					if (i == c)
						continue;
					double f = a[i * 4 + c];
					for (int j = 0; j < 4; j++)
					{
						a[i * 4 + j] -= f * a[c * 4 + j];
						r[i * 4 + j] -= f * r[c * 4 + j];
					}
				}
			}
			return r;
		}
	}
}
