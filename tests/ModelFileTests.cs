/*
 * Tests that build a small model byte by byte with TestModel, read it through AFPReader and check
 * the values of every block. Later tests write changed blocks to a file and read them back, dump
 * the chunks to text, run Verify and feed in malformed input. Each test builds its own chunks and
 * temporary folder, so no state is shared between them.
 */
using System;
using System.IO;
using System.Linq;
using SlimDX;
using Xunit;

namespace Models.Aqo.Tests
{
    public class ModelFileTests
    {
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void ReadsEveryBlockWithItsValues(bool afp, bool aqo)
        {
            // The two rows read the same chunks once with the afp header and aqo tag and once as a
            // bare VTBF stream, so every parsed value must be the same under both wrappers.
            var f = TestModel.Read(TestModel.Bytes(afp, aqo, TestModel.Chunks()));

            // Blocks must come back in the order the chunks were written, one vtc0 per chunk.
            Assert.Equal(new[] { "ROOT", "OBJC", "VSET", "VTXE", "VTXL", "PSET", "MESH", "MATE", "REND", "SHAD", "SHAP", "TSTA", "TSET", "TEXF", "NODE" }, f.VTC0.Select(i => i.SubType));
            // The key 0x0200 pairs type byte 0x02 with id byte 0x00 of the ROOT text entry.
            // Likewise, 0x0910 below finds the OBJC entry with id 0x10, type 0x09 and value 7.
            Assert.Equal("hand made", f.ROOT.GetParamAs<string>(0x0200));
            Assert.Equal(4, f.OBJC.TotalNumVert);
            Assert.Equal(7u, f.OBJC.GetParamAs<uint>(0x0910));
            var vset = Assert.Single(f.VSET.Data);
            // The size of 76 is the sum of the seven element sizes: 12 + 16 + 12 + 4 + 8 + 12 +
            // 12.
            Assert.Equal(new uint[] { 76, 7, 4 }, new[] { vset.VertSize, vset.NumElem, vset.NumVert });
            Assert.Equal(TestModel.Palette, vset.Bones);
            Assert.Equal(new ushort[] { 0, 1, 2, 3 }, Assert.Single(f.PSET.Data).Indices);
            Assert.Equal(3u, Assert.Single(f.MESH.Data)._09B0);
            Assert.Equal(7, Assert.Single(f.VTXE).Data.Length);
            Assert.Equal(TestModel.Vertices(), Assert.Single(f.VTXL)._89BA);
            Assert.Equal(new Vector4(1, 0.5f, 0.25f, 1), f.MATE.Data[0]._4A30);
            Assert.Equal(2.5f, f.MATE.Data[0]._0A35);
            Assert.Equal("blinn", f.MATE.Data[0]._0239);
            Assert.Equal(1u, f.REND.Data[0].AlphaBlendEnable);
            Assert.Equal("0100p", f.SHAD.Data[0]._0291);
            Assert.Single(f.SHAP);
            Assert.Equal(new Vector3(1, 2, 3), f.TSTA.Data[0]._4A63);
            Assert.Equal(0.5f, f.TSTA.Data[0]._0A6A);
            Assert.Equal(new uint[] { 0, 7 }, f.TSET.Data[0]._8875);
            Assert.Equal(1, f.TSET.Data[0]._0871);
            Assert.Equal("tex.dds", f.TEXF.Data[0]._0280);
            // NODE is reached through the tag-keyed Dictionary and a cast rather than through a
            // typed property.
            var node = ((NODE)f.Dictionary["NODE"][0]).Data[0];
            Assert.Equal("root", node._020D);
            // The translation sits in the last matrix row, taken from floats 13 to 15 of the NODE
            // entry.
            Assert.Equal(new Vector3(5, 6, 7), new Vector3(node._CA0A.M41, node._CA0A.M42, node._CA0A.M43));

            var va = new VertexAccessor(f, vset, f.VTXL[0], f.VTXE[0]);
            // Vertex 3 has position (1, 1, 0), weights 0.5 and 0.5, and a first bone index byte of
            // 1. B0 reads 1, not palette entry 20, so the accessor returns the raw index.
            Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f }, new[] { va.PX[3], va.PY[3], va.W0[3], va.W1[3] });
            Assert.Equal(1, va.B0[3]);
        }

        [Fact]
        public void WritesReplacedBlocksThatReadBack()
        {
            var dir = TestModel.NewFolder();
            var f = TestModel.Read(TestModel.Bytes(true, true, TestModel.Chunks()));
            // These are 280000 bytes cycling through 0 to 255, far past the 256 elements that
            // TestModel's one-byte array count can express.
            var big = Enumerable.Range(0, 280000).Select(i => (byte)i).ToArray();
            var vtxl = new VTXL();
            vtxl._89BA = big;
            f.OBJC.TotalNumVert = 300;
            // Indices 1, 2, 4 and 6 are OBJC, VSET, VTXL and MESH in chunk order. Each is rebuilt
            // as a new vtc0 from its object, so the file holds freshly encoded blocks carrying
            // TotalNumVert 300, Head 2 and the large buffer.
            f.VTC0[1] = new vtc0(f.OBJC);
            f.VTC0[2] = new vtc0(new VSET(f.VSET.Data) { Head = 2 });
            f.VTC0[4] = new vtc0(vtxl);
            f.VTC0[6] = new vtc0(new MESH(f.MESH.Data));

            AFPFile.ToFile(Path.Combine(dir, "a.aqp"), f);
            var g = AFPFile.FromFile(Path.Combine(dir, "a.aqp"));

            // Both the tags and the raw block bytes must survive the round trip through the file.
            Assert.Equal(f.VTC0.Select(i => i.SubType), g.VTC0.Select(i => i.SubType));
            Assert.Equal(f.VTC0.Select(i => i.Data), g.VTC0.Select(i => i.Data));
            Assert.Equal(300, g.OBJC.TotalNumVert);
            Assert.Equal(7u, g.OBJC.GetParamAs<uint>(0x0910));
            Assert.Equal(2, g.VSET.Head);
            Assert.Equal(TestModel.Palette, g.VSET.Data[0].Bones);
            Assert.Equal(big, g.VTXL[0]._89BA);
            Assert.Equal(3u, g.MESH.Data[0]._09B0);
            // Every block encodes back into the bytes it was read from.
            foreach (var d in g.VTC0)
            {
                Assert.Equal(d.Data, new vtc0(d.DataObj).Data);
            }
        }

        [Fact]
        public void DumpsEveryChunkAndVerifiesTheBlocks()
        {
            var dir = TestModel.NewFolder();
            var f = TestModel.Read(TestModel.Bytes(false, false, TestModel.Chunks()));

            // Verify must not throw on the well-formed model.
            f.Dump(Path.Combine(dir, "a.txt"));
            f.Verify();

            var text = File.ReadAllText(Path.Combine(dir, "a.txt"));
            Assert.All(f.VTC0, i => Assert.Contains(i.SubType + " Position=" + i.Position, text));
            // "86B8" is type byte 0x86 then id byte 0xB8 of the PSET index array, followed by its
            // four indices.
            Assert.Contains("86B8 0 1 2 3", text);
            var vtxl = new VTXL();
            vtxl._89BA = new byte[TestModel.VertSize * 3];
            // The vertex list now holds three vertices while VSET still declares four.
            f.VTC0[4] = new vtc0(vtxl);
            // xUnit's Assert.Throws matches the exact type, so a derived exception would fail this
            // check.
            Assert.Throws<Exception>(() => f.Verify());
        }

        [Fact]
        public void RejectsAFileThatIsNotVtbfAndAnUnknownChunk()
        {
            var notVtbf = TestModel.Bytes(false, true, TestModel.Chunks());
            // Without the afp header, the aqo tag fills bytes 0 to 3. Byte 4 is therefore the V of
            // VTBF, which becomes XTBF.
            notVtbf[4] = (byte)'X';
            Assert.Throws<FormatException>(() => TestModel.Read(notVtbf));

            var chunks = TestModel.Chunks();
            // The unknown tag goes right after ROOT, with head 0 and no entries.
            chunks.Insert(1, TestModel.Chunk("XXXX", 0));
            Assert.Throws<Exception>(() => TestModel.Read(TestModel.Bytes(false, false, chunks)));
        }
    }
}
