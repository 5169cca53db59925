/*
 * Converts between 16-bit index buffers and Triangle objects. CreateTriangleList and
 * CreateTriangleStrip decode indices, Stripify re-encodes a list greedily as one strip, and
 * VerifyTriangleList checks that two decodings hold the same triangles. CalcTangentAndBinormal
 * works from positions and UVs.
 */
namespace Models.Aqo {
using SlimDX;

using System.Collections.Generic;
using System.Linq;

public class GeometryUtils {
	/// <summary>
	/// Pairs each triangle of a with one in b of the same winding under any rotation, removing each
	/// match, so b is consumed and must end empty.
	/// </summary>
	public static void VerifyTriangleList(List<Triangle> a, List<Triangle> b) {
		foreach(var atri in a) {
			var bind = -1;
			for(var i=0; i<b.Count; ++i) {
				var btri = b[i];
				if(atri[0] == btri[0] && atri[1] == btri[1] && atri[2] == btri[2]) {
					bind = i; break;
				}else {
					if(atri[0] == btri[1] && atri[1] == btri[2] && atri[2] == btri[0]) {
						bind = i; break;
					}else {
						if(atri[0] == btri[2] && atri[1] == btri[0] && atri[2] == btri[1]) {
							bind = i; break;
						}
					}
				}
			}
			AFPFile.Assert(bind != -1);
			b.RemoveAt(bind);
		}
		AFPFile.Assert(b.Count == 0);
	}

	/// <summary>
	/// Removes the first triangle holding the directed edge a to b and returns it rotated to start
	/// a, b, so index 2 is the vertex a strip would add; null if none.
	/// </summary>
	public static Triangle GetConnect(List<Triangle> triangles, ushort a, ushort b) {
		for(var i=0; i<triangles.Count; ++i) {
			var t = triangles[i];
			if(t[0] == a && t[1] == b) {
				triangles.RemoveAt(i);
				return t;
			}else {
				if(t[1] == a && t[2] == b) {
					triangles.RemoveAt(i);
					return new Triangle(a, b, t[0]);
				}else {
					if(t[2] == a && t[0] == b) {
						triangles.RemoveAt(i);
						return new Triangle(a, b, t[1]);
					}
				}
			}
		}
		return null;
	}

	public static IEnumerable<Triangle> CreateTriangleList(ushort[] indices) {
		for(var i=0; i<indices.Length; i+=3) {
			yield return new Triangle(indices[i+0], indices[i+1], indices[i+2]);
		}
	}

	/// <summary>
	/// A triangle ends at each index i from 2, with winding flipped on odd i; any with a repeated
	/// index is skipped. For 0 1 2 3 this yields (0 1 2) and (1 3 2).
	/// </summary>
	public static IEnumerable<Triangle> CreateTriangleStrip(ushort[] indices) {
		var a = indices[0];
		var b = indices[1];
		for(var i=2; i<indices.Length; ++i) {
			var c = indices[i];
			if(!(a == b || b == c || c == a)) {
				if(i % 2 == 0) {
					yield return new Triangle(a, b, c);
				}else {
					yield return new Triangle(a, c, b);
				}
			}
			a = b; b = c;
		}
	}

	/// <summary>
	/// Needs at least one triangle. The strip's last edge is searched with the orientation the
	/// decoder gives the next position's parity.
	/// </summary>
	public static ushort[] Stripify(ushort[] indices) {
		var triangles = CreateTriangleList(indices).ToList();
		var result = new List<ushort>();
		result.Add(triangles[0][0]);
		result.Add(triangles[0][1]);
		result.Add(triangles[0][2]);
		triangles.RemoveAt(0);
		while(triangles.Count > 0) {
			var i = result.Count-2;
			if(i%2 == 0) {
				var t = GetConnect(triangles, result[i+0], result[i+1]);
				if(t == null) {
					t = triangles[0];
					// With no neighbour, repeating the last index and t[0] adds only triangles
					// with repeated indices, which decoding skips. The five indices keep parity,
					// so t decodes with its own winding.
					result.Add(result[i+1]);
					result.Add(t[0]);
					result.Add(t[0]);
					result.Add(t[1]);
					result.Add(t[2]);
					triangles.RemoveAt(0);
				}else {
					result.Add(t[2]);
					AFPFile.Assert(result[result.Count-3] == t[0] && result[result.Count-2] == t[1] && result[result.Count-1] == t[2]);
				}
			}else {
				// Odd positions are decoded with the last two swapped, so the shared edge appears
				// reversed in the neighbour.
				var t = GetConnect(triangles, result[i+1], result[i+0]);
				if(t == null) {
					t = triangles[0];
					result.Add(result[i+1]);
					result.Add(t[0]);
					result.Add(t[0]);
					result.Add(t[2]);
					result.Add(t[1]);
					triangles.RemoveAt(0);
				}else {
					result.Add(t[2]);
					AFPFile.Assert(result[result.Count-3] == t[1] && result[result.Count-2] == t[0] && result[result.Count-1] == t[2]);
				}
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// Per axis, the position component with u and v forms a point. The edge cross product is that
	/// plane's normal, and -Y/X and -Z/X are the slopes along u and v. cross.X depends only on UVs,
	/// so zero UV area returns zero vectors.
	/// </summary>
	public static void CalcTangentAndBinormal(Vector3 p0, Vector3 uv0, Vector3 p1, Vector3 uv1, Vector3 p2, Vector3 uv2, out Vector3 t, out Vector3 b) {
		var pp = new[] { new Vector3(p0.X, uv0.X, uv0.Y), new Vector3(p0.Y, uv0.X, uv0.Y), new Vector3(p0.Z, uv0.X, uv0.Y) };
		var pq = new[] { new Vector3(p1.X, uv1.X, uv1.Y), new Vector3(p1.Y, uv1.X, uv1.Y), new Vector3(p1.Z, uv1.X, uv1.Y) };
		var pr = new[] { new Vector3(p2.X, uv2.X, uv2.Y), new Vector3(p2.Y, uv2.X, uv2.Y), new Vector3(p2.Z, uv2.X, uv2.Y) };
		var tx = new float[3];
		var ty = new float[3];
		for(var i=0; i<3; ++i) {
			var v0 = pq[i] - pp[i];
			var v1 = pr[i] - pq[i];
			var cross = Vector3.Cross(v0, v1);
			if(cross.X == 0) {
				t = Vector3.Zero;
				b = Vector3.Zero;
				return;
			}
			tx[i] = -(cross.Y / cross.X);
			ty[i] = -(cross.Z / cross.X);
		}
		t = Vector3.Normalize(new Vector3(tx[0], tx[1], tx[2]));
		b = Vector3.Normalize(new Vector3(ty[0], ty[1], ty[2]));
	}
}
}
