using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Models.Aqo
{
	/// <summary>
	/// A model file: the header as read, then the chunks in VTC0. The block accessors look the
	/// blocks up in VTC0, so they follow a replaced list.
	/// </summary>
	public class AFPFile
	{
		public string FileName { get; set; }
		public string afp { get; set; }
		public byte[] Unknown0 { get; set; }
		public uint Size1 { get; set; }
		public uint Size2 { get; set; }
		public uint Size3 { get; set; }
		public string aqo { get; set; }
		public string VTBF { get; set; }
		public uint Unknown1 { get; set; }
		public string AQGF { get; set; }
		public uint Unknown2 { get; set; }
		public List<vtc0> VTC0 { get; set; }
		public Dictionary<string, BaseData[]> Dictionary { get; set; }

		public AFPFile()
		{
			VTC0 = new List<vtc0>();
		}

		public ROOT ROOT { get { return Blocks<ROOT>().FirstOrDefault(); } }
		public OBJC OBJC { get { return Blocks<OBJC>().FirstOrDefault(); } }
		public VSET VSET { get { return Blocks<VSET>().FirstOrDefault(); } }
		public PSET PSET { get { return Blocks<PSET>().FirstOrDefault(); } }
		public MESH MESH { get { return Blocks<MESH>().FirstOrDefault(); } }
		public MATE MATE { get { return Blocks<MATE>().FirstOrDefault(); } }
		public REND REND { get { return Blocks<REND>().FirstOrDefault(); } }
		public SHAD SHAD { get { return Blocks<SHAD>().FirstOrDefault(); } }
		public TSTA TSTA { get { return Blocks<TSTA>().FirstOrDefault(); } }
		public TSET TSET { get { return Blocks<TSET>().FirstOrDefault(); } }
		public TEXF TEXF { get { return Blocks<TEXF>().FirstOrDefault(); } }
		public VTXE[] VTXE { get { return Blocks<VTXE>(); } }
		public VTXL[] VTXL { get { return Blocks<VTXL>(); } }
		public SHAP[] SHAP { get { return Blocks<SHAP>(); } }

		T[] Blocks<T>()
		{
			return VTC0.Select(i => i.DataObj).OfType<T>().ToArray();
		}

		/// <summary>
		/// The blocks by SubType, in file order.
		/// </summary>
		public Dictionary<string, BaseData[]> AsDictionary()
		{
			return VTC0.GroupBy(i => i.SubType).ToDictionary(i => i.Key, i => i.Select(j => j.DataObj).ToArray());
		}

		public static void Assert(bool b)
		{
			AFPReader.Assert(b);
		}

		public static AFPFile FromFile(string file)
		{
			using (var r = new AFPReader(file))
			{
				return r.Read();
			}
		}

		/// <summary>
		/// Writes the header as read, with Size1 counted again where there is an afp header, then
		/// every chunk of VTC0.
		/// </summary>
		public static void ToFile(string file, AFPFile aqo)
		{
			using (var bw = new BinaryWriter(File.Create(file)))
			{
				if (aqo.afp != null)
				{
					// Size1 counts the 16 bytes from VTBF to Unknown2, then all chunks.
					aqo.Size1 = (uint)(16 + aqo.VTC0.Sum(i => 8 + i.Size));
					bw.Write(Encoding.ASCII.GetBytes(aqo.afp));
					bw.Write(aqo.Unknown0);
					bw.Write(aqo.Size1);
					bw.Write(aqo.Size2);
					bw.Write(aqo.Size3);
				}
				if (aqo.aqo != null)
				{
					bw.Write(Encoding.ASCII.GetBytes(aqo.aqo));
				}
				bw.Write(Encoding.ASCII.GetBytes(aqo.VTBF));
				bw.Write(aqo.Unknown1);
				bw.Write(Encoding.ASCII.GetBytes(aqo.AQGF));
				bw.Write(aqo.Unknown2);
				foreach (var d in aqo.VTC0)
				{
					bw.Write(Encoding.ASCII.GetBytes(d.Type));
					bw.Write(d.Size);
					bw.Write(Encoding.ASCII.GetBytes(d.SubType));
					bw.Write(d.Data);
				}
			}
		}

		/// <summary>
		/// Lists every chunk and its params as text: the tag in hex and the value, arrays by their
		/// elements.
		/// </summary>
		public void Dump(string file)
		{
			using (var w = new StreamWriter(file))
			{
				foreach (var d in VTC0)
				{
					w.WriteLine("{0} Position={1} Size={2}", d.SubType, d.Position, d.Size);
					foreach (var p in d.DataObj.Params)
					{
						var a = p.Value as Array;
						if (a != null)
						{
							var size = BaseData.ElementSize(p.ID >> 8);
							a = ParamSet.ConvertArray(a, size == 4 ? typeof(uint) : size == 2 ? typeof(ushort) : typeof(byte));
						}
						w.WriteLine("\t{0:X4} {1}", p.ID, a != null ? string.Join(" ", a.Cast<object>()) : p.Value);
					}
				}
			}
		}

		/// <summary>
		/// Checks that the mesh, vertex and primitive blocks agree with each other and with OBJC.
		/// </summary>
		public void Verify()
		{
			var vsets = VSET.Data;
			var psets = PSET.Data;
			var vtxls = VTXL;
			foreach (var m in MESH.Data)
			{
				Assert(m.IndexVSET >= 0 && m.IndexVSET < vsets.Length);
				Assert(m.IndexPSET >= 0 && m.IndexPSET < psets.Length);
			}
			Assert(VTXE.Length >= vsets.Length && vtxls.Length >= vsets.Length);
			for (int i = 0; i < vsets.Length; i++)
			{
				Assert(vtxls[i]._89BA.Length == vsets[i].NumVert * vsets[i].VertSize);
			}
			foreach (var p in psets)
			{
				Assert(p.NumIndex1 == p.Indices.Length);
			}
			Assert(OBJC.TotalNumVert == vsets.Sum(i => i.NumVert));
			Assert(OBJC.TotalNumIndex == psets.Sum(i => i.NumIndex1));
		}
	}
}
