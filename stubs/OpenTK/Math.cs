// Stand-in for the math types of Xamarin.Android's OpenTK-1.0 (Vector2/3/4, Matrix3, Matrix4): row vectors, v * M, real math.
using System;

namespace OpenTK
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public static readonly Vector3 Zero = new Vector3(0, 0, 0);

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static float Dot(Vector3 left, Vector3 right)
		{
			return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
		}

		/// <summary>Scales this vector to length 1.</summary>
		public void Normalize()
		{
			float length = (float)Math.Sqrt(Dot(this, this));
			X /= length;
			Y /= length;
			Z /= length;
		}

		/// <summary>The point (x, y, z, 1) times mat, without the w divide.</summary>
		public static Vector3 TransformPosition(Vector3 pos, Matrix4 mat)
		{
			return Vector4.Transform(new Vector4(pos, 1), mat).Xyz;
		}

		/// <summary>A normal times the transposed inverse of mat (its upper 3x3), so that it stays normal to transformed planes.</summary>
		public static Vector3 TransformNormal(Vector3 norm, Matrix4 mat)
		{
			mat.Invert();
			return new Vector3(Dot(norm, mat.Row0.Xyz), Dot(norm, mat.Row1.Xyz), Dot(norm, mat.Row2.Xyz));
		}
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Vector4(Vector3 v, float w) : this(v.X, v.Y, v.Z, w)
		{
		}

		public Vector3 Xyz
		{
			get { return new Vector3(X, Y, Z); }
		}

		public static float Dot(Vector4 left, Vector4 right)
		{
			return left.X * right.X + left.Y * right.Y + left.Z * right.Z + left.W * right.W;
		}

		/// <summary>The row vector vec times mat.</summary>
		public static Vector4 Transform(Vector4 vec, Matrix4 mat)
		{
			return vec.X * mat.Row0 + vec.Y * mat.Row1 + vec.Z * mat.Row2 + vec.W * mat.Row3;
		}

		public static Vector4 operator +(Vector4 left, Vector4 right)
		{
			return new Vector4(left.X + right.X, left.Y + right.Y, left.Z + right.Z, left.W + right.W);
		}

		public static Vector4 operator -(Vector4 left, Vector4 right)
		{
			return new Vector4(left.X - right.X, left.Y - right.Y, left.Z - right.Z, left.W - right.W);
		}

		public static Vector4 operator *(float scale, Vector4 vec)
		{
			return new Vector4(scale * vec.X, scale * vec.Y, scale * vec.Z, scale * vec.W);
		}
	}

	/// <summary>A 3x3 matrix stored as rows.</summary>
	public struct Matrix3
	{
		public Vector3 Row0, Row1, Row2;

		public Matrix3(Vector3 row0, Vector3 row1, Vector3 row2)
		{
			Row0 = row0;
			Row1 = row1;
			Row2 = row2;
		}

		public Matrix3(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
			: this(new Vector3(m00, m01, m02), new Vector3(m10, m11, m12), new Vector3(m20, m21, m22))
		{
		}
	}

	/// <summary>A 4x4 matrix stored as rows; row vectors are multiplied on the left (v * M), translation in Row3.</summary>
	public struct Matrix4
	{
		public Vector4 Row0, Row1, Row2, Row3;

		public static readonly Matrix4 Identity = new Matrix4(new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));

		public Matrix4(Vector4 row0, Vector4 row1, Vector4 row2, Vector4 row3)
		{
			Row0 = row0;
			Row1 = row1;
			Row2 = row2;
			Row3 = row3;
		}

		public Matrix4(float m00, float m01, float m02, float m03, float m10, float m11, float m12, float m13,
			float m20, float m21, float m22, float m23, float m30, float m31, float m32, float m33)
			: this(new Vector4(m00, m01, m02, m03), new Vector4(m10, m11, m12, m13), new Vector4(m20, m21, m22, m23), new Vector4(m30, m31, m32, m33))
		{
		}

		public static Matrix4 Transpose(Matrix4 mat)
		{
			return new Matrix4(mat.Row0.X, mat.Row1.X, mat.Row2.X, mat.Row3.X, mat.Row0.Y, mat.Row1.Y, mat.Row2.Y, mat.Row3.Y,
				mat.Row0.Z, mat.Row1.Z, mat.Row2.Z, mat.Row3.Z, mat.Row0.W, mat.Row1.W, mat.Row2.W, mat.Row3.W);
		}

		public static Matrix4 operator *(Matrix4 left, Matrix4 right)
		{
			return new Matrix4(Vector4.Transform(left.Row0, right), Vector4.Transform(left.Row1, right),
				Vector4.Transform(left.Row2, right), Vector4.Transform(left.Row3, right));
		}

		/// <summary>Inverts this matrix in place (Gauss-Jordan with partial pivoting); throws when it is singular.</summary>
		public void Invert()
		{
			var a = new float[4, 8];
			Vector4[] rows = { Row0, Row1, Row2, Row3 };
			for (int i = 0; i < 4; i++)
			{
				a[i, 0] = rows[i].X;
				a[i, 1] = rows[i].Y;
				a[i, 2] = rows[i].Z;
				a[i, 3] = rows[i].W;
				a[i, 4 + i] = 1;
			}
			for (int c = 0; c < 4; c++)
			{
				// OpenTK's own Invert picks each pivot from every row and column still left (full
				// pivoting), while this stub picks it from the current column only, so an inverse
				// here can differ from OpenTK's in the last bits of rounding.
				int pivot = c;
				for (int r = c + 1; r < 4; r++)
					if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
						pivot = r;
				if (a[pivot, c] == 0)
					throw new InvalidOperationException("Matrix is singular and cannot be inverted.");
				for (int k = 0; k < 8; k++)
				{
					float t = a[c, k];
					a[c, k] = a[pivot, k];
					a[pivot, k] = t;
				}
				float p = a[c, c];
				for (int k = 0; k < 8; k++)
					a[c, k] /= p;
				for (int r = 0; r < 4; r++)
				{
					if (r == c || a[r, c] == 0)
						continue;
					float f = a[r, c];
					for (int k = 0; k < 8; k++)
						a[r, k] -= f * a[c, k];
				}
			}
			Row0 = new Vector4(a[0, 4], a[0, 5], a[0, 6], a[0, 7]);
			Row1 = new Vector4(a[1, 4], a[1, 5], a[1, 6], a[1, 7]);
			Row2 = new Vector4(a[2, 4], a[2, 5], a[2, 6], a[2, 7]);
			Row3 = new Vector4(a[3, 4], a[3, 5], a[3, 6], a[3, 7]);
		}
	}
}
