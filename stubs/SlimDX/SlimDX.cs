// Stand-in for SlimDX, a Windows-only DirectX wrapper that no package registry here serves: only
// the math members that the library calls, written from its callers.
using System;

namespace SlimDX
{
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 Zero { get { return new Vector3(); } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		/// <summary>
		/// A zero vector stays zero.
		/// </summary>
		public static Vector3 Normalize(Vector3 v)
		{
			var l = (float)Math.Sqrt(v.LengthSquared());
			return l == 0 ? v : new Vector3(v.X / l, v.Y / l, v.Z / l);
		}

		public float LengthSquared()
		{
			return X * X + Y * Y + Z * Z;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector3 && ((Vector3)obj).X == X && ((Vector3)obj).Y == Y && ((Vector3)obj).Z == Z;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y, Z);
		}

		public override string ToString()
		{
			// Components are joined by spaces, unlike SlimDX, whose Vector3.ToString gives the
			// form X:1 Y:2 Z:3.
			return string.Format("{0} {1} {2}", X, Y, Z);
		}
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2} {3}", X, Y, Z, W);
		}
	}

	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public override string ToString()
		{
			return string.Join(" ", M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
		}
	}
}
