/*
 * Parses a byte buffer through InitParams and splits the resulting parameters into RENDData groups
 * at each ID 254 marker. The accepted IDs are the seventeen contiguous values 0x0940 through
 * 0x0950. Any other ID except 252, 253 and 254 throws while the constructor fills Data. RENDData
 * reads and writes every accepted ID as a uint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace Models.Aqo
{
    public class REND : BaseData
    {
        public RENDData[] Data { get; set; }

        public REND(byte[] data)
        {
            this.InitParams(data);
            // ToArray runs GenerateData once after InitParams has filled Params. Later changes to
            // Params do not update Data.
            Data = this.GenerateData.ToArray();
        }

        /// <summary>
        /// Each enumeration walks Params anew. An exception for a bad ID appears only when
        /// enumeration reaches it, not when the property is read.
        /// </summary>
        public IEnumerable<RENDData> GenerateData
        {
            get
            {
                RENDData tData = new RENDData();
                foreach (var p in this.Params)
                {
                    switch (p.ID)
                    {
                        // 252 and 253 are passed over without affecting the current group.
                        case 252:
                        case 253:
                            break;
                        // Yields the group built so far and starts a fresh one. Two 254 markers in
                        // a row yield an empty group between them.
                        case 254:
                            yield return tData;
                            tData = new RENDData();
                            break;
                        case 0x0940:
                        case 0x0941:
                        case 0x0942:
                        case 0x0943:
                        case 0x0944:
                        case 0x0945:
                        case 0x0946:
                        case 0x0947:
                        case 0x0948:
                        case 0x0949:
                        case 0x094A:
                        case 0x094B:
                        case 0x094C:
                        case 0x094D:
                        case 0x094E:
                        case 0x094F:
                        case 0x0950:
                            // Parameters keep their order of appearance within a group.
                            tData.Params.Add(p);
                            break;
                        default:
                            // An unrecognised ID aborts the whole enumeration, so the constructor
                            // throws before Data is assigned.
                            throw new Exception();
                    }
                }
                // The last group is yielded even without a closing 254, so N markers give N + 1
                // groups.
                yield return tData;
            }
        }

        public class RENDData : ParamSet
        {
            /// <summary>
            /// Each property reads and writes, as a uint, the parameter whose ID is written in its
            /// name.
            /// </summary>
            public uint _0940 { get { return this.GetParamAs<uint>(0x0940); } set { this.SetParam<uint>(0x0940, value); } }
            public uint _0941 { get { return this.GetParamAs<uint>(0x0941); } set { this.SetParam<uint>(0x0941, value); } }
            public uint _0942 { get { return this.GetParamAs<uint>(0x0942); } set { this.SetParam<uint>(0x0942, value); } }
            public uint _0943 { get { return this.GetParamAs<uint>(0x0943); } set { this.SetParam<uint>(0x0943, value); } }
            public uint _0944 { get { return this.GetParamAs<uint>(0x0944); } set { this.SetParam<uint>(0x0944, value); } }
            public uint _0945 { get { return this.GetParamAs<uint>(0x0945); } set { this.SetParam<uint>(0x0945, value); } }
            public uint _0946 { get { return this.GetParamAs<uint>(0x0946); } set { this.SetParam<uint>(0x0946, value); } }
            public uint _0947 { get { return this.GetParamAs<uint>(0x0947); } set { this.SetParam<uint>(0x0947, value); } }
            public uint _0948 { get { return this.GetParamAs<uint>(0x0948); } set { this.SetParam<uint>(0x0948, value); } }
            public uint _0949 { get { return this.GetParamAs<uint>(0x0949); } set { this.SetParam<uint>(0x0949, value); } }
            public uint _094A { get { return this.GetParamAs<uint>(0x094A); } set { this.SetParam<uint>(0x094A, value); } }
            public uint _094B { get { return this.GetParamAs<uint>(0x094B); } set { this.SetParam<uint>(0x094B, value); } }
            public uint _094C { get { return this.GetParamAs<uint>(0x094C); } set { this.SetParam<uint>(0x094C, value); } }
            public uint _094D { get { return this.GetParamAs<uint>(0x094D); } set { this.SetParam<uint>(0x094D, value); } }
            public uint _094E { get { return this.GetParamAs<uint>(0x094E); } set { this.SetParam<uint>(0x094E, value); } }
            public uint _094F { get { return this.GetParamAs<uint>(0x094F); } set { this.SetParam<uint>(0x094F, value); } }
            public uint _0950 { get { return this.GetParamAs<uint>(0x0950); } set { this.SetParam<uint>(0x0950, value); } }

            /// <summary>
            /// These two alias 0x0943 and 0x094D. Setting AlphaBlendEnable also changes _0943, and
            /// setting AlphaRef changes _094D.
            /// </summary>
            public uint AlphaBlendEnable { get { return this.GetParamAs<uint>(0x0943); } set { this.SetParam<uint>(0x0943, value); } }
            public uint AlphaRef { get { return this.GetParamAs<uint>(0x094D); } set { this.SetParam<uint>(0x094D, value); } }
        }
    }
}
