/*
 * Holds a list of parameter groups packed into one flat Params sequence, where 0xFC opens the
 * list, 0xFE separates groups and 0xFD closes it. Both constructors first fill Params, either from
 * bytes through InitParams or by joining groups with markers, and then split it back through
 * GenerateData into the Data array. Data is a snapshot and is not refreshed when Params changes
 * later.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Aqo
{
    public class PSET : BaseData
    {
        /// <summary>
        /// Parsed contents of 0xFC ... 0xFE ... 0xFD params
        /// </summary>
        public PSETData[] Data { get; set; }

        public PSET(byte[] data)
        {
            InitParams(data);
            Data = GenerateData.ToArray();
        }

        public PSET(IEnumerable<PSETData> data) : base()
        {
            Params.Clear();
            bool first = true;
            foreach (var item in data)
            {
                // The first group gets a leading 0xFC and each later one a 0xFE, so groups A and B
                // become FC, A's params, FE, B's params, FD.
                Params.Add(new Param((ushort)(first ? 0xFC : 0xFE)));
                Params.AddRange(item.Params);
                first = false;
            }
            Params.Add(new Param(0xFD));
            Data = GenerateData.ToArray();
        }

        public IEnumerable<PSETData> GenerateData
        {
            get
            {
                PSETData current = new PSETData();
                foreach (var item in Params)
                {
                    switch (item.ID)
                    {
                        case 0xFC:
                        case 0xFD:
                            break;
                        case 0xFE:
                            // Each 0xFE closes the group collected so far; for FC, A, FE, B, FD
                            // the group A is yielded here and B by the final yield.
                            yield return current;
                            current = new PSETData();
                            break;
                        case 0x09BB:
                        case 0x09BC:
                        case 0x09B7:
                        case 0x09C5:
                        case 0x09C6:
                        case 0x86B8:
                            current.Params.Add(item);
                            break;
                        default:
                            // Any ID outside the markers and the six listed params aborts the
                            // split; the getter is lazy, so the throw happens inside ToArray in
                            // the constructors.
                            throw new Exception();
                    }
                }
                // The last group has no 0xFE after it, so it is yielded after the loop, even when
                // it holds no params.
                yield return current;
            }
        }

        /// <summary>
        /// 09BB 09BC 09B7 86B8 09C5 09C6
        /// </summary>
        public class PSETData : ParamSet
        {
            public uint _09C6 { get { return GetParamAs<uint>(0x09C6); } set { SetParam<uint>(0x09C6, value); } }

            public uint _09BB { get { return GetParamAs<uint>(0x09BB); } set { SetParam<uint>(0x09BB, value); } }

            public uint _09BC { get { return GetParamAs<uint>(0x09BC); } set { SetParam<uint>(0x09BC, value); } }

            public uint _09B7 { get { return GetParamAs<uint>(0x09B7); } set { SetParam<uint>(0x09B7, value); } }

            public ushort[] _86B8 { get { return GetParamAs<ushort[]>(0x86B8); } set { SetParam<ushort[]>(0x86B8, value); } }

            public uint _09C5 { get { return GetParamAs<uint>(0x09C5); } set { SetParam<uint>(0x09C5, value); } }

            /// <summary>
            /// Reads and writes the same 0x09C6 param as _09C6; the named properties below alias
            /// their hex-named pairs the same way.
            /// </summary>
            public uint Fixed1_8448 { get { return _09C6; } set { _09C6 = value; } }

            public uint Fixed2_1 { get { return _09BB; } set { _09BB = value; } }

            public uint NumIndex1 { get { return _09BC; } set { _09BC = value; } }

            public uint NumIndex2 { get { return _09B7; } set { _09B7 = value; } }

            public ushort[] Indices { get { return _86B8; } set { _86B8 = value; } }

            public uint Fixed3_0 { get { return _09C5; } set { _09C5 = value; } }
        }
    }
}
