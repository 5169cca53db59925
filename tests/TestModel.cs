/*
 * Hand-assembles the bytes of a small model file for the reader tests. Entry, Int, Text and Array
 * encode single entries as an id byte, a type byte and a value. Chunk wraps entries in a tagged
 * vtc0 block, Chunks lists one block per kind, and Bytes wraps them in the VTBF header and the
 * optional afp and aqo prefixes. The public arrays and VertSize are shared with the tests so that
 * expected values match the bytes written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Models.Aqo.Tests
{
    /// <summary>
    /// Lays out a small model byte by byte: one skinned vertex set of four vertices (a quad drawn
    /// as one strip, with zero tangents and binormals) with the bone palette 10, 20, and one block
    /// of each other kind.
    /// </summary>
    static class TestModel
    {
        public static readonly ushort[] Palette = { 10, 20 };
        public static readonly float[][] Positions = { new[] { 0f, 0, 0 }, new[] { 1f, 0, 0 }, new[] { 0f, 1, 0 }, new[] { 1f, 1, 0 } };
        public static readonly byte[][] BoneIndices = { new byte[] { 0, 1, 0, 0 }, new byte[] { 1, 0, 0, 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 1, 0, 0, 0 } };
        public static readonly float[][] Weights = { new[] { 0.75f, 0.25f, 0, 0 }, new[] { 1f, 0, 0, 0 }, new[] { 1f, 0, 0, 0 }, new[] { 0.5f, 0.5f, 0, 0 } };
        public const int VertSize = 76;

        /// <summary>
        /// The id and type are truncated to one byte each. The value follows with no length field,
        /// so the type alone must tell the reader how many bytes to take.
        /// </summary>
        static byte[] Entry(int id, int type, params byte[] value)
        {
            return new[] { (byte)id, (byte)type }.Concat(value).ToArray();
        }

        static byte[] Int(int id, int type, int value)
        {
            return Entry(id, type, BitConverter.GetBytes(value));
        }

        static byte[] Floats(params float[] f)
        {
            return f.SelectMany(BitConverter.GetBytes).ToArray();
        }

        static byte[] Text(int id, string s)
        {
            // The one-byte length limits strings to 255 ASCII characters; "hand made" is written
            // as 9 followed by its 9 bytes.
            return Entry(id, 0x02, new[] { (byte)s.Length }.Concat(Encoding.ASCII.GetBytes(s)).ToArray());
        }

        /// <summary>
        /// An array of fewer than 257 elements: width byte 0x08, the count minus one, the elements.
        /// </summary>
        static byte[] Array(int id, int type, int count, byte[] elements)
        {
            // For VTXL, the count passed is verts.Length / 4, which is 304 / 4 = 76, so the count
            // byte is 75.
            return Entry(id, type, new byte[] { 0x08, (byte)(count - 1) }.Concat(elements).ToArray());
        }

        /// <summary>
        /// These are bare markers with type 0 and no value. Elements opens with FC, puts FE between
        /// elements and closes with FD.
        /// </summary>
        static readonly byte[] FC = Entry(0xFC, 0), FE = Entry(0xFE, 0), FD = Entry(0xFD, 0);

        public static byte[] Chunk(string tag, ushort head, params byte[][] entries)
        {
            // The length field counts the four tag bytes plus the body. For example, Chunk("SHAP",
            // 0) has a 4-byte body and a length of 8. The entry count includes the FC, FE and FD
            // markers.
            var body = BitConverter.GetBytes(head).Concat(BitConverter.GetBytes((ushort)entries.Length)).Concat(entries.SelectMany(e => e)).ToArray();
            return Encoding.ASCII.GetBytes("vtc0").Concat(BitConverter.GetBytes(body.Length + 4)).Concat(Encoding.ASCII.GetBytes(tag)).Concat(body).ToArray();
        }

        /// <summary>
        /// The VTXE entries of elements given as usage, type and offset.
        /// </summary>
        static byte[][] Elements(params int[] e)
        {
            var r = new List<byte[]> { FC };
            for (int i = 0; i < e.Length; i += 3)
            {
                // Each triple becomes four entries plus a separator, with D3 always 0. For seven
                // elements this gives 1 + 7 × 5 = 36 entries.
                r.AddRange(new[] { Int(0xD0, 0x09, e[i]), Int(0xD1, 0x09, e[i + 1]), Int(0xD2, 0x09, e[i + 2]), Int(0xD3, 0x09, 0), i + 3 < e.Length ? FE : FD });
            }
            return r.ToArray();
        }

        public static byte[] Vertices()
        {
            var v = new List<byte>();
            for (int i = 0; i < 4; i++)
            {
                // Each vertex takes 12 bytes of position, 16 of weights, 12 for the normal (0, 0,
                // 1), 4 bone bytes, 8 of UV copied from x and y, and 24 of zeros, totalling 76.
                // These offsets match the ones given to Elements.
                v.AddRange(Floats(Positions[i]));
                v.AddRange(Floats(Weights[i]));
                v.AddRange(Floats(0, 0, 1));
                v.AddRange(BoneIndices[i]);
                v.AddRange(Floats(Positions[i][0], Positions[i][1]));
                v.AddRange(Floats(0, 0, 0, 0, 0, 0));
            }
            return v.ToArray();
        }

        public static List<byte[]> Chunks()
        {
            var verts = Vertices();
            // The MATE and TSTA vectors carry a leading byte, 2 before the four MATE floats and 1
            // before the three TSTA floats. The NODE matrix ends with the row 5, 6, 7, 1. The TSET
            // array's zero float has the same bytes as uint 0, so the array reads back as 0 and 7.
            return new List<byte[]>
            {
                Chunk("ROOT", 0, Text(0x00, "hand made")),
                Chunk("OBJC", 0, Int(0x15, 0x08, 4), Int(0x14, 0x09, 4), Int(0x16, 0x08, 1), Int(0x24, 0x09, 1), Int(0x25, 0x09, 1), Int(0x17, 0x09, 1), Int(0x10, 0x09, 7)),
                Chunk("VSET", 2, FC, Int(0xB6, 0x09, VertSize), Int(0xBF, 0x09, 7), Int(0xB9, 0x09, 4), Int(0xC4, 0x09, 0), Int(0xBD, 0x08, 2),
                    Array(0xBE, 0x86, 2, Palette.SelectMany(BitConverter.GetBytes).ToArray()), Int(0xC8, 0x09, 0), Int(0xCC, 0x09, 0), Int(0xC9, 0x09, 0), FD),
                Chunk("VTXE", 0, Elements(0x00, 3, 0, 0x01, 4, 12, 0x02, 3, 28, 0x0B, 5, 40, 0x10, 2, 44, 0x20, 3, 52, 0x21, 3, 64)),
                Chunk("VTXL", 0, Array(0xBA, 0x89, verts.Length / 4, verts)),
                Chunk("PSET", 0, FC, Int(0xC6, 0x09, 8448), Int(0xBB, 0x09, 1), Int(0xBC, 0x09, 4), Int(0xB7, 0x09, 4),
                    Array(0xB8, 0x86, 4, new byte[] { 0, 0, 1, 0, 2, 0, 3, 0 }), Int(0xC5, 0x09, 0), FD),
                Chunk("MESH", 0, FC, Int(0xB0, 0x09, 3), Int(0xC7, 0x09, 0), Int(0xB1, 0x08, 0), Int(0xB2, 0x08, 0), Int(0xB3, 0x08, 0), Int(0xB4, 0x08, 0),
                    Int(0xB5, 0x08, 0), Int(0xC0, 0x08, 0), Int(0xC1, 0x08, 0), Int(0xCD, 0x08, 0), Int(0xC2, 0x09, 0), FD),
                Chunk("MATE", 0, FC, Entry(0x30, 0x4A, new byte[] { 2 }.Concat(Floats(1, 0.5f, 0.25f, 1)).ToArray()), Entry(0x35, 0x0A, Floats(2.5f)), Text(0x39, "blinn"), FD),
                Chunk("REND", 0, FC, Int(0x40, 0x09, 3), Int(0x43, 0x09, 1), FD),
                Chunk("SHAD", 0, FC, Int(0x90, 0x09, 0), Text(0x91, "0100p"), Text(0x92, "0100"), FD),
                Chunk("SHAP", 0),
                Chunk("TSTA", 0, FC, Int(0x60, 0x09, 1), Entry(0x63, 0x4A, new byte[] { 1 }.Concat(Floats(1, 2, 3)).ToArray()), Entry(0x6A, 0x0A, Floats(0.5f)), Text(0x6C, "tex.dds"), FD),
                Chunk("TSET", 0, FC, Int(0x70, 0x09, 0), Int(0x71, 0x08, 1), Array(0x75, 0x88, 2, Floats(0).Concat(BitConverter.GetBytes(7)).ToArray()), FD),
                Chunk("TEXF", 0, FC, Text(0x80, "tex.dds"), FD),
                Chunk("NODE", 0, FC, Text(0x0D, "root"), Entry(0x0A, 0xCA, new byte[] { 0x0A, 3 }.Concat(Floats(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 5, 6, 7, 1)).ToArray()), FD),
            };
        }

        /// <summary>
        /// The file: the afp header (whose Size1 ends the chunks, before 32 bytes of padding) and
        /// the aqo tag where asked, then the VTBF header and the chunks.
        /// </summary>
        public static byte[] Bytes(bool afp, bool aqo, IEnumerable<byte[]> chunks)
        {
            // The header is followed directly by every chunk, with nothing between them.
            var body = Encoding.ASCII.GetBytes("VTBF").Concat(BitConverter.GetBytes(0x10)).Concat(Encoding.ASCII.GetBytes("AQGF"))
                .Concat(BitConverter.GetBytes(0x4C000001)).Concat(chunks.SelectMany(c => c)).ToArray();
            var file = new List<byte>();
            if (afp)
            {
                // The afp header is 60 bytes: the tag, 44 zeros, body.Length at offset 48, and 8
                // more zeros.
                file.AddRange(Encoding.ASCII.GetBytes("afp\0"));
                file.AddRange(new byte[44]);
                file.AddRange(BitConverter.GetBytes(body.Length));
                file.AddRange(new byte[8]);
            }
            if (aqo)
            {
                file.AddRange(Encoding.ASCII.GetBytes("aqo\0"));
            }
            file.AddRange(body);
            if (afp)
            {
                // These 32 zero bytes follow the body, while Size1 still counts only the body.
                file.AddRange(new byte[32]);
            }
            return file.ToArray();
        }

        public static AFPFile Read(byte[] bytes)
        {
            // The reader reads from a MemoryStream over the bytes instead of a file.
            return new AFPReader(new MemoryStream(bytes)).Read();
        }

        /// <summary>
        /// A new folder for a test's files.
        /// </summary>
        public static string NewFolder()
        {
            // A GUID in "N" format gives each call a distinct folder name under the temp path.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
