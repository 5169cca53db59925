/*
 * Rebuilds the mesh data of a loaded AFP model from an OBJ file and saves it alongside as .aqp.
 * Each OBJ submesh named with four trailing indices is matched to existing MESH entries, which
 * supply the vertex layout and skin weights. A first pass feeds every face into one
 * TangentCalculator; a second rebuilds vertices and indices through ImportMeshSet. After all
 * submeshes are read and tangents normalized, each import produces new PSET, VSET, VTXL and MESH
 * entries written through VertexAccessor, and the VTC0 block list is reassembled in a fixed order.
 * Axis mapping, winding, smoothing and debug options come from the base class.
 */
namespace Models.Aqo
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using SlimDX;
	
	using Models.Obj;

	public class ObjImporter : ImpExpBase
	{
		public ObjImporter(Config config)
			: base(config, false)
		{
		}

		/// <summary>
		/// Any exception in the import, such as an unreadable file, a name index too large for int
		/// or an out-of-range index, is logged via AddMessage and reported as false.
		/// </summary>
		public bool Import(string objfile, AFPFile aqo)
		{
			try
			{
				DoImport(objfile, aqo);
				return true;
			}
			catch(Exception e)
			{
				AddMessage("Error: 例外発生({0})", e.Message);
				return false;
			}
		}

		private void DoImport(string objfile, AFPFile aqo)
		{
			ObjFile       f  = ObjFile.FromFile(objfile);
			// Submeshes of all meshes are flattened and handled in file order.
			ObjSubMesh[]  ms = f.Meshes.SelectMany(m => m.SubMeshes).ToArray();
			MESH          MESHBlock = aqo.MESH;
			VSET          VSETBlock = aqo.VSET;
			PSET          PSETBlock = aqo.PSET;
			VTXE[]        VTXEBlocks = aqo.VTXE;
			VTXL[]        VTXLBlocks = aqo.VTXL;

			// Output blocks are built only after every submesh has been read into this list.
			var imports = new List<ImportMesh>();

			// 入力 FaceIndex　頂点インデクスから接線ベクトルを求める
			var tc = new TangentCalculator();

			// 出力
			var vtxes  = new List<VTXE>();
			var vtxls  = new List<VTXL>();
			var psets  = new List<PSET.PSETData>();
			var vsets  = new List<VSET.VSETData>();
			var meshes = new List<MESH.MESHData>();

			foreach(ObjSubMesh m in ms)
			{
				if(m.Name == null)
				{
					AddMessage("Warning: 無名のメッシュを無視しました");
					continue;
				}

				// For "body_2_0_1_3" the groups give MATE 2, REND 0, SHAD 1, TSET 3. The leading
				// .* is greedy, so "a_1_2_3_4_5" yields 2, 3, 4, 5.
				Match match = RE_ObjName.Match(m.Name);
				if(!match.Success)
				{
					AddMessage("Warning: 無効な名前のメッシュを無視しました({0})", m.Name);
					continue;
				}

				int idx_MATE = int.Parse(match.Groups[1].Value);
				int idx_REND = int.Parse(match.Groups[2].Value);
				int idx_SHAD = int.Parse(match.Groups[3].Value);
				int idx_TSET = int.Parse(match.Groups[4].Value);

				// A name whose indices match no existing mesh has no vertex layout to copy, so it is
				// skipped with a warning.
				MESH.MESHData[] matches = MESHBlock.Data.Where(j => j.IndexMATE==idx_MATE && j.IndexREND==idx_REND && j.IndexSHAD==idx_SHAD && j.IndexTSET==idx_TSET).ToArray();
				if(matches.Length == 0)
				{
					AddMessage("Warning: 対応するメッシュのないメッシュを無視しました({0})", m.Name);
					continue;
				}

				// 接線ベクトルの計算
				for(int i=0; i<m.FaceCount; i++)
				{
					// Position, normal and texcoord faces share index i and are read in step.
					Face pos = m.PositionFaces[i];
					Face nrm = m.NormalFaces[i];
					Face tex = m.TexCoordFaces[i];

					// Reverse swaps the second and third corners, flipping winding; the rebuild
					// loop repeats the same swap so tangents and geometry see identical triangles.
					if(Reverse)
					{
						tc.AddFace(
							GetPos.GetPos(f.Positions[pos.A]),
							GetNrm.GetNrm(f.Normals[nrm.A]),
							GetUV.GetUV(f.TexCoords[tex.A]),
							GetPos.GetPos(f.Positions[pos.C]),
							GetNrm.GetNrm(f.Normals[nrm.C]),
							GetUV.GetUV(f.TexCoords[tex.C]),
							GetPos.GetPos(f.Positions[pos.B]),
							GetNrm.GetNrm(f.Normals[nrm.B]),
							GetUV.GetUV(f.TexCoords[tex.B])
						);
					}
					else
					{
						tc.AddFace(
							GetPos.GetPos(f.Positions[pos.A]),
							GetNrm.GetNrm(f.Normals[nrm.A]),
							GetUV.GetUV(f.TexCoords[tex.A]),
							GetPos.GetPos(f.Positions[pos.B]),
							GetNrm.GetNrm(f.Normals[nrm.B]),
							GetUV.GetUV(f.TexCoords[tex.B]),
							GetPos.GetPos(f.Positions[pos.C]),
							GetNrm.GetNrm(f.Normals[nrm.C]),
							GetUV.GetUV(f.TexCoords[tex.C])
						);
					}
				}

				// スキンセットの種類を調べる
				var skins = new ImportSkinSet();
				// Every existing mesh with the same four indices feeds skin weights.
				foreach(MESH.MESHData md in matches)
				{
					VSET.VSETData v = VSETBlock.Data[md.IndexVSET];
					PSET.PSETData p = PSETBlock.Data[md.IndexPSET];
					VTXE          e = VTXEBlocks[md.IndexVSET];
					VTXL          l = VTXLBlocks[md.IndexVSET];

					var va  = new VertexAccessor(aqo, v, l, e);
					// Vertex sets without a bone array fall back to the single bone in _06BE.
					ushort[] bones = v.Bones!=null ? v.Bones : new[]{v._06BE};

					// Only source layouts with a first weight channel add skins; the Skinning flag
					// below is true only when skins.Skins ends up non-empty.
					if(va.W0 != null)
						skins.Create(va, (int)v.NumVert, bones);
				}

				var importmeshset = new ImportMeshSet{
					SkinSmooth      = SkinSmooth,
					SkinMaxDistance = SkinMaxDistance,
					SkinSmoothExp   = SkinSmoothExp,
				};

				// メッシュを再構築してみる
				for(int i=0; i<m.PositionFaces.Count; i++)
				{
					Face pos = m.PositionFaces[i];
					Face nrm = m.NormalFaces[i];
					Face tex = m.TexCoordFaces[i];

					if(Reverse)
					{
						importmeshset.AddFace(skins,
							GetPos.GetPos(f.Positions[pos.A]),
							GetNrm.GetNrm(f.Normals[nrm.A]),
							GetUV.GetUV(f.TexCoords[tex.A]),
							GetPos.GetPos(f.Positions[pos.C]),
							GetNrm.GetNrm(f.Normals[nrm.C]),
							GetUV.GetUV(f.TexCoords[tex.C]),
							GetPos.GetPos(f.Positions[pos.B]),
							GetNrm.GetNrm(f.Normals[nrm.B]),
							GetUV.GetUV(f.TexCoords[tex.B])
						);
					}
					else
					{
						importmeshset.AddFace(skins,
							GetPos.GetPos(f.Positions[pos.A]),
							GetNrm.GetNrm(f.Normals[nrm.A]),
							GetUV.GetUV(f.TexCoords[tex.A]),
							GetPos.GetPos(f.Positions[pos.B]),
							GetNrm.GetNrm(f.Normals[nrm.B]),
							GetUV.GetUV(f.TexCoords[tex.B]),
							GetPos.GetPos(f.Positions[pos.C]),
							GetNrm.GetNrm(f.Normals[nrm.C]),
							GetUV.GetUV(f.TexCoords[tex.C])
						);
					}
				}

				// インポート済リストに、メッシュを追加
				foreach(var i in importmeshset.Meshes)
				{
					i.IndexMATE = idx_MATE;
					i.IndexREND = idx_REND;
					i.IndexSHAD = idx_SHAD;
					i.IndexTSET = idx_TSET;
					i.Skinning  = skins.Skins.Count>0;

					imports.Add(i);
				}
			}

			// Runs once, after faces of all submeshes are added and before any GetTangent call in
			// the output loop.
			tc.Normalize();

			// インポート可能データがなかった場合
			if(imports.Count == 0) throw new Exception("インポート可能なメッシュデータがありません");

			// 各インポートデータから、出力に必要なデータを復元してみる
			int o = 0;
			foreach(ImportMesh i in imports)
			{
				// Imports only hold meshes whose indices matched an existing mesh above.
				MESH.MESHData md = MESHBlock.Data.FirstOrDefault(j => j.IndexMATE==i.IndexMATE && j.IndexREND==i.IndexREND && j.IndexSHAD==i.IndexSHAD && j.IndexTSET==i.IndexTSET);
				// The first matching mesh supplies the stride, element count, element layout and
				// copied MESH values.
				VSET.VSETData vd = VSETBlock.Data[md.IndexVSET];
				VTXE          ve = VTXEBlocks[md.IndexVSET];
				VTXL          vl = new VTXL();
				PSET.PSETData pt = new PSET.PSETData();
				VSET.VSETData vt = new VSET.VSETData();
				MESH.MESHData mt = new MESH.MESHData();

				// Sized at the source stride, e.g. 300 vertices at 40 bytes give 12000 bytes.
				var verts = new byte[i.MeshBuilder.Vertices.Count * vd.VertSize];

				// One index list becomes both a plain list and strips; Debug compares the two.
				var trilist = GeometryUtils.CreateTriangleList(i.MeshBuilder.Indices.Select(ii=>(ushort)ii).ToArray()).ToList();
				var strips  = GeometryUtils.Stripify(i.MeshBuilder.Indices.Select(ii=>(ushort)ii).ToArray());
				var strip   = GeometryUtils.CreateTriangleStrip(strips).ToList();
				if(Debug) GeometryUtils.VerifyTriangleList(trilist, strip);

				// 出力用を追加
				psets.Add(pt);

				// Only the strip array and its length, written twice, vary; the other values are
				// fixed.
				pt.Params.Add(new Param(0x09C6, 8448u));
				pt.Params.Add(new Param(0x09BB, 1u));
				pt.Params.Add(new Param(0x09BC, (uint)strips.Length));
				pt.Params.Add(new Param(0x09B7, (uint)strips.Length));
				pt.Params.Add(new Param(0x86B8, strips));
				pt.Params.Add(new Param(0x09C5, 0u));

				vsets.Add(vt);

				vt.Params.Add(new Param(0x09B6, vd.VertSize));
				vt.Params.Add(new Param(0x09BF, vd.NumElem));
				vt.Params.Add(new Param(0x09B9, (uint)(i.MeshBuilder.Vertices.Count) ));
				vt.Params.Add(new Param(0x09C4, 0u));

				if(i.Skinning)
				{
					// A single bone is written to the scalar field and several to the array field,
					// mirroring how they are read above.
					vt.Params.Add(new Param(0x08BD, i.Bones.Count));
					// One bone goes to the scalar field, several to the array field.
					if(i.Bones.Count == 1)
						vt.Params.Add(new Param(0x06BE, (ushort)i.Bones.Keys.First()));
					else
						vt.Params.Add(new Param(0x86BE, i.Bones.Keys.Select(k=>(ushort)k).ToArray()));
				}
				else
				{
					// Unskinned meshes still declare one bone with value 1.
					vt.Params.Add(new Param(0x08BD, 1));
					vt.Params.Add(new Param(0x06BE, 1));
				}

				vt.Params.Add(new Param(0x09C8, 0u));
				vt.Params.Add(new Param(0x09CC, 0u));
				vt.Params.Add(new Param(0x09C9, 0u));

				// The source element layout object is reused; the vertex data block is new.
				vtxes.Add(ve);
				vtxls.Add(vl);

				vl.Params.Add(new Param(0x89BA, verts));

				meshes.Add(mt);

				mt.Params.Add(new Param(0x09B0, md._09B0));
				mt.Params.Add(new Param(0x09C7, md._09C7));
				mt.Params.Add(new Param(0x08B1, i.IndexMATE));
				mt.Params.Add(new Param(0x08B2, i.IndexREND));
				mt.Params.Add(new Param(0x08B3, i.IndexSHAD));
				mt.Params.Add(new Param(0x08B4, i.IndexTSET));
				mt.Params.Add(new Param(0x08B5, md._08B5));
				// Both fields point at this import's position in the new set lists.
				mt.Params.Add(new Param(0x08C0, o));
				mt.Params.Add(new Param(0x08C1, o));
				mt.Params.Add(new Param(0x08CD, md._08CD));
				mt.Params.Add(new Param(0x09C2, md._09C2));

				var va = new VertexAccessor(aqo, vt, vl, ve);

				for(int j = 0; j < i.MeshBuilder.Vertices.Count; j++)
				{
					var v = i.MeshBuilder.Vertices[j].Item1;
					var n = i.MeshBuilder.Vertices[j].Item2;
					var u0 = i.MeshBuilder.Vertices[j].Item3;
					var u1 = i.MeshBuilder.Vertices[j].Item4;
					var b = i.MeshBuilder.Vertices[j].Item5;
					var w = i.MeshBuilder.Vertices[j].Item6;

					// Splits the bone index value into four bytes in machine byte order; on
					// little-endian 0x03020100 gives B0=0, B1=1, B2=2, B3=3.
					var b4 = BitConverter.GetBytes(b);

					var t = tc.GetTangent(v, n, u0);
					// Binormal is the normalized cross product of normal and tangent.
					var bi = Vector3.Normalize(Vector3.Cross(n, t));

					// Only usages listed in the source layout are written, so the rebuilt vertex
					// keeps the source format.
					foreach(VTXE.VTXEData data in ve.Data)
					{
						switch(data.Usage)
						{
						case (uint)VTXE.EnumData.Position: // 座標
							va.PX[j] = v.X;
							va.PY[j] = v.Y;
							va.PZ[j] = v.Z;
							break;
						case (uint)VTXE.EnumData.BoneWeights: // ウェイト
							va.W0[j] = w.X;
							va.W1[j] = w.Y;
							va.W2[j] = w.Z;
							va.W3[j] = w.W;
							break;
						case (uint)VTXE.EnumData.Normal: // 法線
							va.NX[j] = n.X;
							va.NY[j] = n.Y;
							va.NZ[j] = n.Z;
							break;
						case (uint)VTXE.EnumData.Tangent: // 接線
							va.TX[j] = t.X;
							va.TY[j] = t.Y;
							va.TZ[j] = t.Z;
							break;
						case (uint)VTXE.EnumData.Binormal: // 従法線
							va.BX[j] = bi.X;
							va.BY[j] = bi.Y;
							va.BZ[j] = bi.Z;
							break;
						case (uint)VTXE.EnumData.BoneIndices: // インデクス
							va.B0[j] = b4[0];
							va.B1[j] = b4[1];
							va.B2[j] = b4[2];
							va.B3[j] = b4[3];
							break;
						case (uint)VTXE.EnumData.Texcoords:
							va.U0[j] = u0.X;
							va.V0[j] = u0.Y;
							break;
						case (uint)VTXE.EnumData.Texcoords1:
							va.U1[j] = u1.X;
							va.V1[j] = u1.Y;
							break;
						}
					}
				}
				o++;
			}

			// ブロック全体で、共通のエントリ値を再設定
			aqo.OBJC.TotalNumVert = (int)vsets.Sum(i=>i.NumVert);
			aqo.OBJC.TotalNumIndex = (uint)psets.Sum(i=>i.NumIndex1);
			aqo.OBJC.NumVSET1 = vsets.Count;
			aqo.OBJC.NumVSET2 = (uint)vsets.Count;
			aqo.OBJC.NumVSET3 = (uint)vsets.Count;
			aqo.OBJC.NumVSET4 = (uint)vsets.Count;

			// 出力リストを作成
			var blocks = new List<vtc0>();
			blocks.Add(new vtc0(aqo.ROOT));
			blocks.Add(new vtc0(aqo.OBJC));
			// Head is twice the number of vertex sets.
			blocks.Add(new vtc0(new VSET(vsets){Head=(ushort)(vsets.Count*2)}));

			// Each layout and data block are written as adjacent pairs in import order.
			foreach(var i in vtxes.Zip(vtxls, Tuple.Create))
			{
				blocks.Add(new vtc0(i.Item1));
				blocks.Add(new vtc0(i.Item2));
			}

			blocks.Add(new vtc0(new PSET(psets)));
			blocks.Add(new vtc0(new MESH(meshes)));
			// Material, render, shader, shape and texture blocks pass through from the loaded file
			// unchanged.
			blocks.Add(new vtc0(aqo.MATE));
			blocks.Add(new vtc0(aqo.REND));
			blocks.Add(new vtc0(aqo.SHAD));
			blocks.AddRange(aqo.SHAP.Select(i=>new vtc0(i)));
			blocks.Add(new vtc0(aqo.TSTA));
			blocks.Add(new vtc0(aqo.TSET));
			blocks.Add(new vtc0(aqo.TEXF));

			aqo.VTC0 = blocks;

			// ファイル保存
			var saveFile = Path.ChangeExtension(objfile, ".aqp");
			// Written next to the input with the extension swapped, e.g. model.obj becomes
			// model.aqp.
			AFPFile.ToFile(saveFile, aqo);
			// Debug reloads the saved file, dumps it to model.imp.txt and runs Verify on it.
			if(Debug)
			{
				var saved = AFPFile.FromFile(saveFile);
				saved.Dump(Path.ChangeExtension(saveFile, ".imp.txt"));
				saved.Verify();
			}
		}

		/// <summary>
		/// 変換対象の名前パターン
		/// </summary>
		public static Regex RE_ObjName = new Regex(@"^.*_(\d+)_(\d+)_(\d+)_(\d+)$");		
	}
}
