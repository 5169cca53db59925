/*
 * Decodes a byte block into parameters via InitParams and regroups them into TSETData entries. A
 * group closes at each 0x00FE, and 0x00FC and 0x00FD are ignored. Six IDs are accepted, and any
 * other ID throws while the constructor builds Data. Each TSETData exposes those six IDs as typed
 * properties, one of them an array of unsigned values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace Models.Aqo
{
    public class TSET : BaseData
    {
        public TSETData[] Data { get; set; }

        public TSET(byte[] data)
        {
            InitParams(data);

            // Data is filled eagerly, so any parse failure happens inside this constructor.
            Data = GenerateData.ToArray();
        }

        /// <summary>
        /// A group with no accepted IDs is still yielded, so two adjacent 0x00FE markers produce an
        /// empty TSETData between them.
        /// </summary>
        public IEnumerable<TSETData> GenerateData
        {
            get
            {
                var setData = new TSETData();
                foreach (var param in Params)
                {
                    switch (param.ID)
                    {
                        case 0x00FC:
                        case 0x00FD:
                            {
                                break;
                            }
                        case 0x00FE:
                            {
                                //end of group
                                yield return setData;
                                setData = new TSETData();
                                break;
                            }
                        case 0x0970:
                        case 0x0871:
                        case 0x0972:
                        case 0x0973:
                        case 0x0974:
                        case 0x8875:
                            {
                                setData.Params.Add(param);
                                break;
                            }
                        default:
                            {
                                // The exception carries no message or ID, so the failing parameter
                                // has to be found by inspecting Params.
                                throw new Exception();
                            }
                    }
                }
                yield return setData;
            }
        }

        public class TSETData : ParamSet
        {
            public uint _0970
            {
                get { return GetParamAs<uint>(0x0970); }
                set { SetParam<uint>(0x0970, value); }
            }

            public int _0871
            {
                get { return GetParamAs<int>(0x0871); }
                set { SetParam<int>(0x0871, value); }
            }
            
            public uint _0972
            {
                get { return GetParamAs<uint>(0x0972); }
                set { SetParam<uint>(0x0972, value); }
            }

            public uint _0973
            {
                get { return GetParamAs<uint>(0x0973); }
                set { SetParam<uint>(0x0973, value); }
            }

            public uint _0974
            {
                get { return GetParamAs<uint>(0x0974); }
                set { SetParam<uint>(0x0974, value); }
            }
            
            /// <summary>
            /// This property passes the array type uint[] to GetParamAs and SetParam instead of a
            /// single value.
            /// </summary>
            public uint[] _8875
            {
                get { return GetParamAs<uint[]>(0x8875); }
                set { SetParam<uint[]>(0x8875, value); }
            }

        }
    }
}
