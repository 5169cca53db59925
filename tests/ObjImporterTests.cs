using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Models.Obj;
using SlimDX;
using Xunit;

namespace Models.Aqo.Tests
{
    public class ObjImporterTests
    {
        // Each vertex lies nearest to the model's vertex of the same index.
        const string Vertices = "v 0.1 0.1 0\nv 0.9 0 0\nv 0 0.9 0\nv 1.1 1 0\nvt 0 0\nvt 1 0\nvt 0 1\nvt 1 1\nvn 0 0 1\n";

        static string Save(string dir, string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ImportsTheNamedSubmeshWithTheNearestBones()
        {
            var dir = TestModel.NewFolder();
            File.WriteAllBytes(Path.Combine(dir, "model.aqo"), TestModel.Bytes(true, true, TestModel.Chunks()));
            // The face before any o line is unnamed, bad has no valid name, and none_1_0_0_0
            // matches no model mesh. Only body_0_0_0_0 gets imported.
            var obj = Save(dir, "mesh.obj", Vertices + "f 1/1/1 2/2/1 3/3/1\no body_0_0_0_0\nf 1/1/1 2/2/1 3/3/1\nf 2/2/1 4/4/1 3/3/1\no bad\nf 1/1/1 2/2/1 3/3/1\no none_1_0_0_0\nf 1/1/1 2/2/1 3/3/1\n");
            var importer = new ObjImporter(new Config { Debug = true });

            Assert.True(importer.Import(obj, AFPFile.FromFile(Path.Combine(dir, "model.aqo"))));

            // There is one warning per skipped mesh, in file order.
            Assert.Equal(new[] { "Warning: 無名のメッシュを無視しました", "Warning: 無効な名前のメッシュを無視しました(bad)", "Warning: 対応するメッシュのないメッシュを無視しました(none_1_0_0_0)" }, importer.Messages);
            Assert.True(File.Exists(Path.Combine(dir, "mesh.imp.txt")));
            var saved = AFPFile.FromFile(Path.Combine(dir, "mesh.aqp"));
            var vset = Assert.Single(saved.VSET.Data);
            Assert.Equal(4u, vset.NumVert);
            // The one-based faces 1 2 3 and 2 4 3 become these zero-based triangles. The strip
            // must yield exactly this list.
            var expected = new List<Triangle> { new Triangle(0, 1, 2), new Triangle(1, 3, 2) };
            GeometryUtils.VerifyTriangleList(expected, GeometryUtils.CreateTriangleStrip(saved.PSET.Data[0].Indices).ToList());
            var va = new VertexAccessor(saved, vset, saved.VTXL[0], saved.VTXE[0]);
            // A set without a palette uses its single bone _06BE.
            var palette = vset.Bones ?? new[] { vset._06BE };
            var positions = new[] { new Vector3(0.1f, 0.1f, 0), new Vector3(0.9f, 0, 0), new Vector3(0, 0.9f, 0), new Vector3(1.1f, 1, 0) };
            for (int j = 0; j < 4; j++)
            {
                Assert.Equal(positions[j], new Vector3(va.PX[j], va.PY[j], va.PZ[j]));
                // Bones are compared as global ids through each palette, because local indices may
                // be numbered differently.
                var bones = new[] { va.B0[j], va.B1[j], va.B2[j], va.B3[j] }.Select(b => palette[b]);
                Assert.Equal(TestModel.BoneIndices[j].Select(b => TestModel.Palette[b]), bones);
                // Weights are copied exactly from the nearest model vertex.
                Assert.Equal(TestModel.Weights[j], new[] { va.W0[j], va.W1[j], va.W2[j], va.W3[j] });
            }
            // Vertex 0 lies on the first face only, whose u runs along (0.8, -0.1, 0); the binormal
            // is the normal crossed with the tangent.
            var t = Vector3.Normalize(new Vector3(0.8f, -0.1f, 0));
            var expectedFrame = new[] { t.X, t.Y, 0, -t.Y, t.X, 0 };
            var frame = new[] { va.TX[0], va.TY[0], va.TZ[0], va.BX[0], va.BY[0], va.BZ[0] };
            for (int i = 0; i < 6; i++)
            {
                Assert.Equal(expectedFrame[i], frame[i], 5);
            }
        }

        [Fact]
        public void FailsWithNothingImportable()
        {
            var dir = TestModel.NewFolder();
            var obj = Save(dir, "mesh.obj", Vertices + "o bad\nf 1/1/1 2/2/1 3/3/1\n");
            var importer = new ObjImporter(new Config());

            // When only a badly named mesh is present, the import fails, ends with an Error
            // message and writes no aqp.
            Assert.False(importer.Import(obj, TestModel.Read(TestModel.Bytes(false, false, TestModel.Chunks()))));

            Assert.StartsWith("Error:", importer.Messages.Last());
            Assert.False(File.Exists(Path.Combine(dir, "mesh.aqp")));
        }

        [Fact]
        public void ReadsCornersFansAndNames()
        {
            var dir = TestModel.NewFolder();
            var f = ObjFile.FromFile(Save(dir, "a.obj", Vertices + "# comment\nf 1/2/3 2/3/1 3/1/2 4/4/4\no obj\nusemtl mat\nf 1/1/1 2/2/1 3/3/1\ng grp\nf 1/1/1 2/2/1 3/3/1\n"));

            // A vt line with two numbers gets a z of 0.
            Assert.Equal(new Vector3(1, 1, 0), f.TexCoords[3]);
            // The faces before any o line form an unnamed mesh. A g line starts a mesh just as o
            // does.
            Assert.Equal(new string[] { null, "obj", "grp" }, f.Meshes.Select(m => m.Name));
            // A usemtl name labels the submesh, and the submesh under g is also named grp.
            Assert.Equal(new string[] { null, "mat", "grp" }, f.Meshes.Select(m => Assert.Single(m.SubMeshes).Name));
            var s = f.Meshes[0].SubMeshes[0];
            Func<List<Face>, int[]> corners = faces => faces.SelectMany(i => new[] { i.A, i.B, i.C }).ToArray();
            // The quad is fanned from its first corner into (0,1,2) and (0,2,3). One-based indices
            // become zero-based.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, corners(s.PositionFaces));
            // The texture and normal indices of each corner follow the same fan.
            Assert.Equal(new[] { 1, 2, 0, 1, 0, 3 }, corners(s.TexCoordFaces));
            Assert.Equal(new[] { 2, 0, 1, 2, 1, 3 }, corners(s.NormalFaces));
        }

        [Fact]
        public void SkinSmoothBlendsTheSamplesInReach()
        {
            var skins = new ImportSkinSet();
            skins.Skins.Add(Tuple.Create(new Vector3(1, 0, 0), new[] { 1, 2, 0, 0 }, new[] { 0.5f, 0.5f, 0, 0 }));
            skins.Skins.Add(Tuple.Create(new Vector3(0, 0.5f, 0), new[] { 3, 4, 5, 0 }, new[] { 0.6f, 0.3f, 0.1f, 0 }));
            skins.Skins.Add(Tuple.Create(new Vector3(10, 0, 0), new[] { 9, 0, 0, 0 }, new[] { 1f, 0, 0, 0 }));
            // Samples count only within distance 2, weighted by distance to the power of -1.
            var set = new ImportMeshSet { SkinSmooth = true, SkinMaxDistance = 2, SkinSmoothExp = 1 };
            var p = Vector3.Zero;

            // All three corners share one point and come out as one vertex.
            set.AddFace(skins, p, p, p, p, p, p, p, p, p);

            // By distance^-1 the samples weigh 1 and 2: bone 3 has 1.2, 4 0.6, 1 and 2 0.5 each;
            // bone 5 (0.2) is the fifth and drops out, bone 9 is out of reach.
            var mesh = Assert.Single(set.Meshes);
            var v = Assert.Single(mesh.MeshBuilder.Vertices);
            // mesh.Bones maps global bones to local ones, so it is inverted here to read Item5
            // back.
            var global = mesh.Bones.ToDictionary(i => i.Value, i => i.Key);
            // Item5 packs the four local bone indices, one per byte.
            var bones = BitConverter.GetBytes(v.Item5).Select(b => global[b]).ToArray();
            Assert.Equal(new[] { 3, 4, 1, 2 }, bones);
            var weights = new[] { v.Item6.X, v.Item6.Y, v.Item6.Z, v.Item6.W };
            var expected = new[] { 1.2 / 2.8, 0.6 / 2.8, 0.5 / 2.8, 0.5 / 2.8 };
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(expected[i], weights[i], 5);
            }
        }
    }
}
