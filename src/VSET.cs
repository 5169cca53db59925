using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Aqo
{
    /// <summary>
    /// Vertex set chunk; each entry gives the vertex size, element count, vertex count and bones
    /// of one vertex set.
    /// </summary>
    public class VSET : BaseData
    {
        public VSETData[] Data { get; set; }

        public VSET(byte[] data)
        {
            InitParams(data);
            Data = GenerateData.ToArray();
        }

        public VSET(IEnumerable<VSETData> data) : base()
        {
            Params.Clear();
            bool first = true;
            foreach (var item in data)
            {
                Params.Add(new Param((ushort)(first ? 0xFC : 0xFE)));
                Params.AddRange(item.Params);
                first = false;
            }
            Params.Add(new Param(0xFD));
            Data = GenerateData.ToArray();
        }

        public IEnumerable<VSETData> GenerateData
        {
            get
            {
                VSETData current = new VSETData();
                foreach (var item in Params)
                {
                    switch (item.ID)
                    {
                        case 0xFC:
                        case 0xFD:
                            break;
                        case 0xFE:
                            yield return current;
                            current = new VSETData();
                            break;
                        case 0x09B6:
                        case 0x09BF:
                        case 0x09B9:
                        case 0x09C4:
                        case 0x08BD:
                        case 0x06BE:
                        case 0x86BE:
                        case 0x09C8:
                        case 0x09CC:
                        case 0x09C9:
                            current.Params.Add(item);
                            break;
                        default:
                            throw new Exception();
                    }
                }
                yield return current;
            }
        }

        /// <summary>
        /// 09B6 09BF 09B9 09C4 08BD 06BE 86BE 09C8 09CC 09C9
        /// </summary>
        public class VSETData : ParamSet
        {
            public uint VertSize { get { return GetParamAs<uint>(0x09B6); } set { SetParam<uint>(0x09B6, value); } }

            public uint NumElem { get { return GetParamAs<uint>(0x09BF); } set { SetParam<uint>(0x09BF, value); } }

            public uint NumVert { get { return GetParamAs<uint>(0x09B9); } set { SetParam<uint>(0x09B9, value); } }

            /// <summary>
            /// The bone of a vertex set with a single bone.
            /// </summary>
            public ushort _06BE { get { return GetParamAs<ushort>(0x06BE); } set { SetParam<ushort>(0x06BE, value); } }

            /// <summary>
            /// The bone palette of a vertex set with several bones.
            /// </summary>
            public ushort[] Bones { get { return GetParamAs<ushort[]>(0x86BE); } set { SetParam<ushort[]>(0x86BE, value); } }
        }
    }
}
