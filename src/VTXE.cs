/*
 * Holds vertex element descriptions as parameter groups packed into one flat Params list, using
 * the same markers as PSET: 0xFC starts, 0xFE separates, 0xFD ends. Each VTXEData group carries
 * the 0x09D0 to 0x09D3 params, and GenerateData splits Params into these groups to fill Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Aqo
{
    public class VTXE : BaseData
    {

        public VTXEData[] Data { get; set; }

        /// <summary>
        /// Element usages (0x09D0).
        /// </summary>
        public enum EnumData
        {
            Position = 0x00,
            BoneWeights = 0x01,
            Normal = 0x02,
            BoneIndices = 0x0B,
            Texcoords = 0x10,
            Texcoords1 = 0x11,
            Tangent = 0x20,
            Binormal = 0x21,
        }

        /// <summary>
        /// Element types (0x09D1).
        /// </summary>
        public enum EnumType
        {
            Float2 = 2,
            Float3 = 3,
            Float4 = 4,
            Ubyte4 = 5,
        }

        /// <summary>
        /// Leaves Data null; only the other two constructors fill it.
        /// </summary>
        public VTXE() : base() { }

        public VTXE(byte[] data)
        {
            InitParams(data);
            Data = GenerateData.ToArray();
        }

        public VTXE(IEnumerable<VTXEData> data) : base()
        {
            Params.Clear();
            bool first = true;
            foreach (var item in data)
            {
                // Groups are joined with 0xFC before the first and 0xFE before each later one,
                // then closed by 0xFD, which GenerateData skips.
                Params.Add(new Param((ushort)(first ? 0xFC : 0xFE)));
                Params.AddRange(item.Params);
                first = false;
            }
            Params.Add(new Param(0xFD));
            Data = GenerateData.ToArray();
        }

        public IEnumerable<VTXEData> GenerateData
        {
            get
            {
                VTXEData current = new VTXEData();
                // Params is walked in order, and each param goes into whichever group is open at
                // that point.
                foreach (var item in Params)
                {
                    switch (item.ID)
                    {
                        case 0xFC:
                        case 0xFD:
                            break;
                        case 0xFE:
                            yield return current;
                            current = new VTXEData();
                            break;
                        case 0x09D0:
                        case 0x09D1:
                        case 0x09D2:
                        case 0x09D3:
                            current.Params.Add(item);
                            break;
                        default:
                            // An ID outside the markers and 0x09D0 to 0x09D3 throws, surfacing
                            // during ToArray in the constructors.
                            throw new Exception();
                    }
                }
                // The trailing group is yielded after the loop because no 0xFE follows it, so an
                // empty list still yields one empty group.
                yield return current;
            }
        }

        /// <summary>
        /// 09D0 09D1 09D2 09D3
        /// </summary>
        public class VTXEData : ParamSet
        {
            public uint _09D0 { get { return GetParamAs<uint>(0x09D0); } set { SetParam<uint>(0x09D0, value); } }

            public uint _09D1 { get { return GetParamAs<uint>(0x09D1); } set { SetParam<uint>(0x09D1, value); } }

            public uint _09D2 { get { return GetParamAs<uint>(0x09D2); } set { SetParam<uint>(0x09D2, value); } }

            public uint _09D3 { get { return GetParamAs<uint>(0x09D3); } set { SetParam<uint>(0x09D3, value); } }

            /// <summary>
            /// Usage and Type return raw uints, so compare them with EnumData and EnumType through
            /// a cast, e.g. (uint)EnumData.Texcoords is 0x10.
            /// </summary>
            public uint Usage { get { return _09D0; } set { _09D0 = value; } }

            public uint Type { get { return _09D1; } set { _09D1 = value; } }

            public uint Offset { get { return _09D2; } set { _09D2 = value; } }

            public uint Index { get { return _09D3; } set { _09D3 = value; } }
        }
    }
}
