/*
 * Builds per-axis accessor delegates that map a vector from one coordinate system to another for
 * positions, normals and texture coordinates. A constructor picks either the three-axis mode (X,
 * Y, Z, plus a scale) or the two-axis UV mode (U, V), and Init fills the matching delegates from
 * axis strings. The exp flag chooses direction: true reads the named source axis into each output,
 * false applies the inverse mapping and reciprocal scale. GetPos, GetNrm and GetUV then call the
 * delegates on each vector; the static getters are the only targets they use.
 */
namespace Models.Aqo
{
	using System;
	
	using SlimDX;

	public class GetVector3
	{
		// 座標系の違いを吸収するための倍率
		public float Magnify;

		/// <summary>
		/// Each returns one signed input component. They stay null until an Init sets them, and
		/// only one mode's delegates get assigned.
		/// </summary>
		public Func<Vector3,float> X;
		public Func<Vector3,float> Y;
		public Func<Vector3,float> Z;
		public Func<Vector3,float> U;
		public Func<Vector3,float> V;

		public GetVector3(string x, string y, string z, bool exp)
		{
			Init(x, y, z, 1f, exp);
		}

		public GetVector3(string x, string y, string z, float mag, bool exp)
		{
			Init(x, y, z, mag, exp);
		}

		public GetVector3(string u, string v, bool exp)
		{
			Init(u, v, exp);
		}

		/// <summary>
		/// With exp false the string names where each source component goes, not where it comes
		/// from: x "-Y" sets Y to -source.X, undoing exp true's X = -source.Y. The three strings
		/// must name three different axes or one delegate stays unset; any other string throws.
		/// </summary>
		private void Init(string x, string y, string z, float mag, bool exp)
		{
			Magnify = exp ? mag : 1f / mag;

			switch(x)
			{
			case "+X": X = GetPositiveX; break;
			case "-X": X = GetNegativeX; break;
			case "+Y": if(exp) X = GetPositiveY; else Y = GetPositiveX; break;
			case "-Y": if(exp) X = GetNegativeY; else Y = GetNegativeX; break;
			case "+Z": if(exp) X = GetPositiveZ; else Z = GetPositiveX; break;
			case "-Z": if(exp) X = GetNegativeZ; else Z = GetNegativeX; break;
			default: throw new Exception();
			}

			switch(y)
			{
			case "+X": if(exp) Y = GetPositiveX; else X = GetPositiveY; break;
			case "-X": if(exp) Y = GetNegativeX; else X = GetNegativeY; break;
			case "+Y": Y = GetPositiveY; break;
			case "-Y": Y = GetNegativeY; break;
			case "+Z": if(exp) Y = GetPositiveZ; else Z = GetPositiveY; break;
			case "-Z": if(exp) Y = GetNegativeZ; else Z = GetNegativeY; break;
			default: throw new Exception();
			}

			switch(z)
			{
			case "+X": if(exp) Z = GetPositiveX; else X = GetPositiveZ; break;
			case "-X": if(exp) Z = GetNegativeX; else X = GetNegativeZ; break;
			case "+Y": if(exp) Z = GetPositiveY; else Y = GetPositiveZ; break;
			case "-Y": if(exp) Z = GetNegativeY; else Y = GetNegativeZ; break;
			case "+Z": Z = GetPositiveZ; break;
			case "-Z": Z = GetNegativeZ; break;
			default: throw new Exception();
			}
		}

		/// <summary>
		/// Same inversion as the axis version: u "1-V" with exp false sets V = 1 - source.X.
		/// </summary>
		private void Init(string u, string v, bool exp)
		{
			switch(u)
			{
			case "U":   U = GetU; break;
			case "1-U": U = GetInvertU; break;
			case "V":   if(exp) U = GetV; else V = GetU; break;
			case "1-V": if(exp) U = GetInvertV; else V = GetInvertU; break;
			default: throw new Exception();
			}
			switch(v)
			{
			case "U":   if(exp) V = GetU; else U = GetV; break;
			case "1-U": if(exp) V = GetInvertU; else U = GetInvertV; break;
			case "V":   V = GetV; break;
			case "1-V": V = GetInvertV; break;
			default: throw new Exception();
			}
		}

		public Vector3 GetPos(Vector3 v)
		{
			return new Vector3(X(v) * Magnify, Y(v) * Magnify, Z(v) * Magnify);
		}

		/// <summary>
		/// Applies the axis mapping without Magnify.
		/// </summary>
		public Vector3 GetNrm(Vector3 v)
		{
			return new Vector3(X(v), Y(v), Z(v));
		}

		/// <summary>
		/// Z of the result is always 0.
		/// </summary>
		public Vector3 GetUV(Vector3 v)
		{
			return new Vector3(U(v), V(v), 0f);
		}

		// 座標変換をべた書き
		public static float GetPositiveX(Vector3 v)
		{
			return v.X;
		}

		public static float GetNegativeX(Vector3 v)
		{
			return -v.X;
		}

		public static float GetPositiveY(Vector3 v)
		{
			return v.Y;
		}

		public static float GetNegativeY(Vector3 v)
		{
			return -v.Y;
		}

		public static float GetPositiveZ(Vector3 v)
		{
			return v.Z;
		}

		public static float GetNegativeZ(Vector3 v)
		{
			return -v.Z;
		}

		// UV使用、テクスチャ読込の座標系の切り替え用
		public static float GetU(Vector3 v)
		{
			return v.X;
		}

		/// <summary>
		/// Mirrors a 0..1 coordinate, e.g. 0.25 becomes 0.75.
		/// </summary>
		public static float GetInvertU(Vector3 v)
		{
			return 1.0f - v.X;
		}

		public static float GetV(Vector3 v)
		{
			return v.Y;
		}

		public static float GetInvertV(Vector3 v)
		{
			return 1.0f - v.Y;
		}
	}
}
