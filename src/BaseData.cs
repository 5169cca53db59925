/*
 * Decodes a chunk body into tagged params and encodes it back. InitParams reads a two-byte Head
 * and a two-byte count. It then reads each param as a tag byte and a type byte, and ReadValue
 * chooses the value's encoding from the type byte. ToBytes walks Params in order, and WriteValue
 * encodes each value by the ID's high byte. A body that is read and then written unchanged
 * therefore keeps its param order and its types.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SlimDX;

namespace Models.Aqo
{
    /// <summary>
    /// A chunk body: the pointer count, then the params with their tags and typed values.
    /// </summary>
    public class BaseData : ParamSet
    {
        public ushort Head { get; set; }

        public void InitParams(byte[] data)
        {
            var br = new BinaryReader(new MemoryStream(data));
            Head = br.ReadUInt16();
            var count = br.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                var id = br.ReadByte();
                var type = br.ReadByte();
                // The shift binds before the OR, so the type goes to the high byte: tag 0x15 with
                // type 0x08 gives 0x0815, the id OBJC reads as TotalNumVert.
                Params.Add(new Param((ushort)(id | type << 8), ReadValue(br, type)));
            }
        }

        /// <summary>
        /// Encodes Head and Params back into a body; each value is written as its tag's type byte
        /// says, whatever its .NET type.
        /// </summary>
        public byte[] ToBytes()
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(Head);
            bw.Write((ushort)Params.Count);
            foreach (var p in Params)
            {
                // The ID is written little-endian, so its low tag byte comes first and its type
                // byte second, the order InitParams reads them in.
                bw.Write(p.ID);
                WriteValue(bw, p.ID >> 8, p.Value);
            }
            return ms.ToArray();
        }

        static object ReadValue(BinaryReader br, int type)
        {
            switch (type)
            {
                case 0x00:
                    return null;
                case 0x01:
                case 0x04:
                case 0x05:
                    return br.ReadByte();
                case 0x02:
                    // A one-byte length, then that many ASCII bytes.
                    return Encoding.ASCII.GetString(br.ReadBytes(br.ReadByte()));
                case 0x06:
                    return br.ReadInt16();
                case 0x07:
                    return br.ReadUInt16();
                case 0x08:
                    return br.ReadInt32();
                case 0x09:
                case 0x0C:
                    return br.ReadUInt32();
                case 0x0A:
                    return br.ReadSingle();
                case 0x4A:
                    // k = 1 is a Vector3, k = 2 a Vector4: k + 2 floats.
                    var k = br.ReadByte();
                    var f = br.ReadBytes((k + 2) * 4);
                    return k == 1 ? (object)MemoryMarshal.Read<Vector3>(f) : MemoryMarshal.Read<Vector4>(f);
                case 0xCA:
                    // The element type (float) and the row count minus one come before 4 x 4 floats.
                    br.ReadBytes(2);
                    return MemoryMarshal.Read<Matrix>(br.ReadBytes(64));
                case 0x84:
                case 0x85:
                case 0x86:
                case 0x87:
                case 0x88:
                case 0x89:
                    var width = br.ReadByte();
                    // Any width other than 0x08 or 0x10 reads a uint count; the stored number is
                    // one less than the element count, so a count byte of 2 gives 3 elements.
                    var count = (int)(width == 0x08 ? br.ReadByte() : width == 0x10 ? br.ReadUInt16() : br.ReadUInt32()) + 1;
                    var bytes = br.ReadBytes(count * ElementSize(type));
                    // 4-byte arrays stay bytes, so that vertex data can be written in place.
                    return ElementSize(type) == 2 ? ConvertArray(bytes, typeof(ushort)) : bytes;
                default:
                    throw new Exception();
            }
        }

        static void WriteValue(BinaryWriter bw, int type, object value)
        {
            switch (type)
            {
                case 0x00:
                    break;
                case 0x01:
                case 0x04:
                case 0x05:
                    // Convert.ToInt64 accepts whichever numeric type the value holds, such as an
                    // int a setter stored, and the cast keeps only the low bytes.
                    bw.Write((byte)Convert.ToInt64(value));
                    break;
                case 0x02:
                    var s = Encoding.ASCII.GetBytes((string)value);
                    bw.Write((byte)s.Length);
                    bw.Write(s);
                    break;
                case 0x06:
                case 0x07:
                    // A negative 0x06 value read as a short comes back with the same bits: -1
                    // casts through long to 0xFFFF.
                    bw.Write((ushort)Convert.ToInt64(value));
                    break;
                case 0x08:
                case 0x09:
                case 0x0C:
                    bw.Write((uint)Convert.ToInt64(value));
                    break;
                case 0x0A:
                    bw.Write(Convert.ToSingle(value));
                    break;
                case 0x4A:
                    if (value is Vector3)
                    {
                        bw.Write((byte)1);
                        WriteStruct(bw, (Vector3)value);
                    }
                    else
                    {
                        bw.Write((byte)2);
                        WriteStruct(bw, (Vector4)value);
                    }
                    break;
                case 0xCA:
                    // The float type code and three (four rows minus one), the two bytes ReadValue
                    // skips before the matrix.
                    bw.Write((byte)0x0A);
                    bw.Write((byte)3);
                    WriteStruct(bw, (Matrix)value);
                    break;
                default:
                    // Arrays: the count minus one fits a byte (width 0x08), a ushort (0x10) or a uint (0x18).
                    var bytes = (byte[])ConvertArray((Array)value, typeof(byte));
                    // Worked through: 300 ushorts are 600 bytes, giving 299, which is over 255 and
                    // so is written with width 0x10 as a ushort.
                    var count = bytes.Length / ElementSize(type) - 1;
                    if (count <= byte.MaxValue)
                    {
                        bw.Write((byte)0x08);
                        bw.Write((byte)count);
                    }
                    else if (count <= ushort.MaxValue)
                    {
                        bw.Write((byte)0x10);
                        bw.Write((ushort)count);
                    }
                    else
                    {
                        bw.Write((byte)0x18);
                        bw.Write((uint)count);
                    }
                    bw.Write(bytes);
                    break;
            }
        }

        /// <summary>
        /// 0x84/0x85 hold bytes, 0x86/0x87 2-byte and 0x88/0x89 4-byte elements.
        /// </summary>
        public static int ElementSize(int type)
        {
            // Integer division pairs the types: 0x84 and 0x85 give 1 << 0 = 1, 0x86 and 0x87 give
            // 2, 0x88 and 0x89 give 1 << 2 = 4.
            return 1 << ((type - 0x84) / 2);
        }

        static void WriteStruct<T>(BinaryWriter bw, T value) where T : struct
        {
            // The struct's bytes go out as they lie in memory, the layout MemoryMarshal.Read
            // expects when ReadValue rebuilds it.
            bw.Write(MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref value, 1)));
        }
    }
}
