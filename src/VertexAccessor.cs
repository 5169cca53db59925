/*
 * Reads and writes per-vertex attributes in a raw interleaved vertex buffer, and builds smoothed
 * per-vertex normals, tangents and binormals from triangles. TangentCalculator sums each face's
 * vectors into dictionaries keyed by a (position, normal) pair. The intended order is AddFace for
 * every triangle, then Normalize, then the Get methods. VertexAccessor walks the vertex element
 * descriptors and creates one strided getter per scalar component, all sharing a single byte
 * array. Writing through a getter therefore changes the shared buffer in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Aqo {
	public class TangentCalculator {
		/// <summary>
		/// Keyed by (position, input normal), so vertices at the same position with different
		/// stored normals stay separate. The uv value takes no part in the key.
		/// </summary>
		public Dictionary<Tuple<SlimDX.Vector3, SlimDX.Vector3>, SlimDX.Vector3> Normals { get; private set; }
		public Dictionary<Tuple<SlimDX.Vector3, SlimDX.Vector3>, SlimDX.Vector3> Tangents { get; private set; }
		public Dictionary<Tuple<SlimDX.Vector3, SlimDX.Vector3>, SlimDX.Vector3> Binormals { get; private set; }

		public TangentCalculator() {
			Normals = new Dictionary<Tuple<SlimDX.Vector3, SlimDX.Vector3>, SlimDX.Vector3>();
			Tangents = new Dictionary<Tuple<SlimDX.Vector3, SlimDX.Vector3>, SlimDX.Vector3>();
			Binormals = new Dictionary<Tuple<SlimDX.Vector3, SlimDX.Vector3>, SlimDX.Vector3>();
		}

		/// <summary>
		/// Looks up the summed normal for the vertex key; a key no face has added returns
		/// Vector3.Zero. Call Normalize first to get unit length.
		/// </summary>
		public SlimDX.Vector3 GetNormal(SlimDX.Vector3 pos, SlimDX.Vector3 nrm, SlimDX.Vector3 uv) {
			var v = SlimDX.Vector3.Zero;
			var s = Tuple.Create(pos, nrm);
			if (!Normals.TryGetValue(s, out v))
				v = SlimDX.Vector3.Zero;
			return v;
		}

		public SlimDX.Vector3 GetTangent(SlimDX.Vector3 pos, SlimDX.Vector3 nrm, SlimDX.Vector3 uv) {
			var v = SlimDX.Vector3.Zero;
			var s = Tuple.Create(pos, nrm);
			if (!Tangents.TryGetValue(s, out v))
				v = SlimDX.Vector3.Zero;
			return v;
		}

		public SlimDX.Vector3 GetBinormal(SlimDX.Vector3 pos, SlimDX.Vector3 nrm, SlimDX.Vector3 uv) {
			var v = SlimDX.Vector3.Zero;
			var s = Tuple.Create(pos, nrm);
			if (!Binormals.TryGetValue(s, out v))
				v = SlimDX.Vector3.Zero;
			return v;
		}

		/// <summary>
		/// Adds one triangle's contribution to the three corner keys; a corner shared by several
		/// faces gets the sum of their vectors. Each face adds a unit normal, so faces count
		/// equally whatever their area. For example, a corner shared by faces with normals (0,0,1)
		/// and (1,0,0) accumulates (1,0,1), which Normalize turns into about (0.707,0,0.707).
		/// </summary>
		public void AddFace(
		    SlimDX.Vector3 p0, SlimDX.Vector3 n0, SlimDX.Vector3 uv0, 
			SlimDX.Vector3 p1, SlimDX.Vector3 n1, SlimDX.Vector3 uv1, 
			SlimDX.Vector3 p2, SlimDX.Vector3 n2, SlimDX.Vector3 uv2) {

			// The face normal comes from the two edges leaving p0, so its direction follows the
			// p0, p1, p2 winding order.
			var va = SlimDX.Vector3.Normalize(p1 - p0);
			var vb = SlimDX.Vector3.Normalize(p2 - p0);

			var s0 = Tuple.Create(p0, n0);
			var s1 = Tuple.Create(p1, n1);
			var s2 = Tuple.Create(p2, n2);

			// The edges, their cross product and the normalized result are each checked for zero
			// length. A face that fails any check adds no normal, but it can still add a tangent
			// and binormal below.
			if (va.LengthSquared() != 0 && vb.LengthSquared() != 0) {
				var a = SlimDX.Vector3.Cross(va, vb);
				if (a.LengthSquared() != 0) {
					var n = SlimDX.Vector3.Normalize(a);
					if (n.LengthSquared() != 0) {

						// The first face to touch a key stores its vector; later faces add to it.
						if (Normals.ContainsKey(s0)) Normals[s0] += n;
						else Normals[s0] = n;

						if (Normals.ContainsKey(s1)) Normals[s1] += n;
						else Normals[s1] = n;

						if (Normals.ContainsKey(s2)) Normals[s2] += n;
						else Normals[s2] = n;

					}
				}
			}

			SlimDX.Vector3 t, b;
			GeometryUtils.CalcTangentAndBinormal(
				p0, uv0,
				p1, uv1,
				p2, uv2, 
				out t, out b
			);

			// Tangent and binormal are added only when both are non-zero. They are summed as
			// CalcTangentAndBinormal returns them, without normalizing them here.
			if (t.LengthSquared() != 0 && b.LengthSquared() != 0) {
				if (Tangents.ContainsKey(s0)) Tangents[s0] += t;
				else Tangents[s0] = t;

				if (Tangents.ContainsKey(s1)) Tangents[s1] += t;
				else Tangents[s1] = t;

				if (Tangents.ContainsKey(s2)) Tangents[s2] += t;
				else Tangents[s2] = t;

				if (Binormals.ContainsKey(s0)) Binormals[s0] += b;
				else Binormals[s0] = b;

				if (Binormals.ContainsKey(s1)) Binormals[s1] += b;
				else Binormals[s1] = b;

				if (Binormals.ContainsKey(s2)) Binormals[s2] += b;
				else Binormals[s2] = b;
			}

		}

		/// <summary>
		/// Turns the accumulated sums into unit vectors; results are read back through the Get
		/// methods. ToArray copies the keys first so each dictionary can be written inside its own
		/// loop.
		/// </summary>
		public void Normalize() {
			foreach (var kv in Normals.Keys.ToArray()) Normals[kv] = SlimDX.Vector3.Normalize(Normals[kv]);
			foreach (var kv in Tangents.Keys.ToArray()) Tangents[kv] = SlimDX.Vector3.Normalize(Tangents[kv]);
			foreach (var kv in Binormals.Keys.ToArray()) Binormals[kv] = SlimDX.Vector3.Normalize(Binormals[kv]);
		}
	}

	/// <summary>
	/// Each property reads one float or byte component of every vertex. A property stays null if
	/// vtxe has no element for it.
	/// </summary>
	public class VertexAccessor {
		public GetSingle PX { get; private set; }
		public GetSingle PY { get; private set; }
		public GetSingle PZ { get; private set; }
		public GetSingle NX { get; private set; }
		public GetSingle NY { get; private set; }
		public GetSingle NZ { get; private set; }
		public GetSingle TX { get; private set; }
		public GetSingle TY { get; private set; }
		public GetSingle TZ { get; private set; }
		public GetSingle BX { get; private set; }
		public GetSingle BY { get; private set; }
		public GetSingle BZ { get; private set; }
		public GetSingle U0 { get; private set; }
		public GetSingle V0 { get; private set; }
		public GetSingle U1 { get; private set; }
		public GetSingle V1 { get; private set; }
		public GetByte B0 { get; private set; }
		public GetByte B1 { get; private set; }
		public GetByte B2 { get; private set; }
		public GetByte B3 { get; private set; }
		public GetSingle W0 { get; private set; }
		public GetSingle W1 { get; private set; }
		public GetSingle W2 { get; private set; }
		public GetSingle W3 { get; private set; }

		/// <summary>
		/// All getters share the byte array from vtxl and one stride, vset.VertSize. A component's
		/// offset is the element offset plus 4 bytes per earlier float or 1 per earlier byte. For
		/// example, with stride 32 and normal offset 12, NY of vertex 2 reads bytes 2*32+12+4 = 80
		/// to 83.
		/// </summary>
		public VertexAccessor(AFPFile aqo, VSET.VSETData vset, VTXL vtxl, VTXE vtxe) {

			var data = vtxl._89BA;
			var stride = (int)vset.VertSize;

			// Usages without a case are skipped. If a usage appears twice, the later element
			// replaces the earlier getters.
			foreach (var vtxeElem in vtxe.Data) {
				switch (vtxeElem.Usage) {
					//-------------------------------------------
					case (uint)VTXE.EnumData.Position:
						// Every case asserts the expected component type and an element index of 0
						// before it builds its getters.
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Float3);
						AFPFile.Assert(vtxeElem.Index == 0);
						PX = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0 };
						PY = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 4 };
						PZ = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 8 };
						break;
					//-------------------------------------------
					case (uint)VTXE.EnumData.BoneWeights:
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Float4);
						AFPFile.Assert(vtxeElem.Index == 0);
						W0 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0 };
						W1 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 4 };
						W2 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 8 };
						W3 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 12 };
						break;
					//-------------------------------------------
					case (uint)VTXE.EnumData.Normal:
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Float3);
						AFPFile.Assert(vtxeElem.Index == 0);
						NX = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0 };
						NY = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 4 };
						NZ = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 8 };
						break;
					//-------------------------------------------
					case (uint)VTXE.EnumData.Tangent:
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Float3);
						AFPFile.Assert(vtxeElem.Index == 0);
						TX = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0 };
						TY = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 4 };
						TZ = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 8 };
						break;
					//-------------------------------------------
					case (uint)VTXE.EnumData.Binormal:
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Float3);
						AFPFile.Assert(vtxeElem.Index == 0);
						BX = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0 };
						BY = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 4 };
						BZ = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 8 };
						break;
					//-------------------------------------------
					case (uint)VTXE.EnumData.BoneIndices:
						// Bone indices are four single bytes, so their offsets step by 1 rather
						// than 4.
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Ubyte4);
						AFPFile.Assert(vtxeElem.Index == 0);
						B0 = new GetByte() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0};
						B1 = new GetByte() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 1};
						B2 = new GetByte() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 2};
						B3 = new GetByte() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 3 };
						break;
					//-------------------------------------------
					case (uint)VTXE.EnumData.Texcoords:
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Float2);
						AFPFile.Assert(vtxeElem.Index == 0);
						U0 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0 };
						V0 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 4 };
						break;
					//-------------------------------------------
					case (uint)VTXE.EnumData.Texcoords1:
						AFPFile.Assert(vtxeElem.Type == (uint)VTXE.EnumType.Float2);
						AFPFile.Assert(vtxeElem.Index == 0);
						U1 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 0 };
						V1 = new GetSingle() { Data = data, Stride = stride, Offset = (int)vtxeElem.Offset + 4 };
						break;
				}
			}

		}
	}

	/// <summary>
	/// A view of one scalar field at position Stride*index+Offset in Data. It holds no copy, so
	/// several getters can address the same array.
	/// </summary>
	public abstract class Getter<T> {
		public byte[] Data { get; set; }
		public int Stride { get; set; }
		public int Offset { get; set; }

		public abstract T Get(int index);
		public abstract void Set(int index, T value);

		/// <summary>
		/// Indexer access goes through the abstract Get and Set, so subclasses only decide how the
		/// bytes are encoded.
		/// </summary>
		public virtual T this[int index] {
			get { return Get(index); }
			set { Set(index, value); }
		}

		/// <summary>
		/// Copies raw bytes into the slot of vertex index. Array.Copy throws if the slot runs past
		/// the end of Data.
		/// </summary>
		public void Set(int index, byte[] value) {
			Array.Copy(value, 0, Data, Stride * index + Offset, value.Length);
		}

		protected Getter() {

		}
	}

	public class GetSingle : Getter<Single> {
		public override Single Get(int index) {
			// Reads 4 bytes in the machine's byte order through BitConverter.
			return BitConverter.ToSingle(Data, Stride * index + Offset);
		}

		public override void Set(int index, Single value) {
			// Encodes with BitConverter.GetBytes and writes the 4 bytes with the byte-array Set,
			// which keeps the same byte order as Get.
			Set(index, BitConverter.GetBytes(value));
		}
	}

	public class GetByte : Getter<Byte> {
		public override Byte Get(int index) {
			// A single byte needs no conversion, so it is read and written directly at the
			// computed position.
			return Data[Stride * index + Offset];
		}

		public override void Set(int index, Byte value) {
			Data[Stride * index + Offset] = value;
		}
	}


}
