/*
 * Reads a byte block into parameters and splits them into TSTAData groups at each 0x00FE marker,
 * skipping 0x00FC and 0x00FD. Thirteen IDs are accepted into a group. Any other ID throws during
 * construction, because Data is filled eagerly with ToArray. TSTAData offers one typed property
 * per accepted ID: unsigned integers, two floats, a string and a SlimDX Vector3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace Models.Aqo
{
    public class TSTA : BaseData
    {
        public TSTAData[] Data { get; set; }

        public TSTA(byte[] data)
        {
            InitParams(data);

            // Data holds the groups in stream order, and its length is the number of 0x00FE
            // markers plus one.
            Data = GenerateData.ToArray();
        }

        public IEnumerable<TSTAData> GenerateData
        {
            get
            {
                // The current group is created before the loop, so parameters that come before the
                // first marker land in the first group.
                var setData = new TSTAData();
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
                                setData = new TSTAData();
                                break;
                            }
                        // This list matches the IDs TSTAData has properties for. An ID given a new
                        // accessor must also be listed here, or streams containing it fail in the
                        // default case.
                        case 0x026C:
                        case 0x0960:
                        case 0x0961:
                        case 0x0962:
                        case 0x0964:
                        case 0x0965:
                        case 0x0966:
                        case 0x0967:
                        case 0x0968:
                        case 0x0969:
                        case 0x0A6A:
                        case 0x0A6B:
                        case 0x4A63:
                            {
                                setData.Params.Add(param);
                                break;
                            }
                        default:
                            {
                                // The exception has no message and does not name the offending ID.
                                throw new Exception();
                            }
                    }
                }
                // Streams without any 0x00FE still produce exactly one group holding every
                // accepted parameter.
                yield return setData;
            }
        }

        /// <summary>
        /// Each property pairs an ID with the type passed to GetParamAs and SetParam, so changing a
        /// property's type changes how that ID is read and written.
        /// </summary>
        public class TSTAData : ParamSet
        {
            public uint _0960
            {
                get { return GetParamAs<uint>(0x0960); }
                set { SetParam<uint>(0x0960, value); }
            }

            public uint _0961
            {
                get { return GetParamAs<uint>(0x0961); }
                set { SetParam<uint>(0x0961, value); }
            }
            
            public uint _0962
            {
                get { return GetParamAs<uint>(0x0962); }
                set { SetParam<uint>(0x0962, value); }
            }

            public Vector3 _4A63
            {
                get { return GetParamAs<Vector3>(0x4A63); }
                set { SetParam<Vector3>(0x4A63, value); }
            }

            public uint _0964
            {
                get { return GetParamAs<uint>(0x0964); }
                set { SetParam<uint>(0x0964, value); }
            }

            public uint _0965
            {
                get { return GetParamAs<uint>(0x0965); }
                set { SetParam<uint>(0x0965, value); }
            }

            public uint _0966
            {
                get { return GetParamAs<uint>(0x0966); }
                set { SetParam<uint>(0x0966, value); }
            }
            
            public uint _0967
            {
                get { return GetParamAs<uint>(0x0967); }
                set { SetParam<uint>(0x0967, value); }
            }
            
            public uint _0968
            {
                get { return GetParamAs<uint>(0x0968); }
                set { SetParam<uint>(0x0968, value); }
            }
            
            public uint _0969
            {
                get { return GetParamAs<uint>(0x0969); }
                set { SetParam<uint>(0x0969, value); }
            }

            /// <summary>
            /// This property and _0A6B are read as float, unlike the unsigned integer properties
            /// around them.
            /// </summary>
            public float _0A6A
            {
                get { return GetParamAs<float>(0x0A6A); }
                set { SetParam<float>(0x0A6A, value); }
            }

            public float _0A6B
            {
                get { return GetParamAs<float>(0x0A6B); }
                set { SetParam<float>(0x0A6B, value); }
            }
            
            public string _026C
            {
                get { return GetParamAs<string>(0x026C); }
                set { SetParam<string>(0x026C, value); }
            }
        }
    }
}
