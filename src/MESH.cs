/*
 * Holds mesh records as groups of parameters, built either by parsing a byte buffer through
 * InitParams or from existing MESHData objects. Both constructors end by running GenerateData,
 * which splits Params at ID 254 markers into MESHData and throws on any ID outside the accepted
 * list. The second constructor writes the marker layout that GenerateData reads back, so the two
 * must agree on IDs 252 and 254.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace Models.Aqo
{
    public class MESH : BaseData
    {
        public MESHData[] Data { get; set; }

        public MESH(byte[] data)
        {
            this.InitParams(data);
            Data = this.GenerateData.ToArray();
        }

        /// <summary>
        /// Rebuilds Params from the given groups and then parses them again, so Data holds new
        /// MESHData objects rather than the instances passed in.
        /// </summary>
        public MESH(IEnumerable<MESHData> data)
            : base()
        {
            // Clearing leaves only the markers and parameters added below in Params.
            this.Params.Clear();
            var first = true;
            foreach (var d in data)
            {
                // The first group is preceded by 252, which GenerateData skips, and each later
                // group by 254, which closes the previous one. Three inputs give 252, A, 254, B,
                // 254, C. An empty input leaves Params empty, and Data still receives one empty
                // MESHData.
                this.Params.Add(new Param((ushort)(first ? 252 : 254)));
                this.Params.AddRange(d.Params);
                first = false;
            }
            // Throws if any input group carries an ID outside the accepted list.
            Data = this.GenerateData.ToArray();
        }

        /// <summary>
        /// Uses the same splitting rule as the other record types: one group per 254 marker plus
        /// one, with 252 and 253 ignored.
        /// </summary>
        public IEnumerable<MESHData> GenerateData
        {
            get
            {
                MESHData tData = new MESHData();
                foreach (var p in this.Params)
                {
                    switch (p.ID)
                    {
                        case 252:
                        case 253:
                            break;
                        case 254:
                            yield return tData;
                            tData = new MESHData();
                            break;
                        case 0x08B1:
                        case 0x08B2:
                        case 0x08B3:
                        case 0x08B4:
                        case 0x08B5:
                        case 0x08C0:
                        case 0x08C1:
                        case 0x08CD:
                        case 0x09B0:
                        case 0x09C2:
                        case 0x09C7:
                            tData.Params.Add(p);
                            break;
                        default:
                            throw new Exception();
                    }
                }
                yield return tData;
            }
        }

        /// <summary>
        /// Exposes each accepted ID as a typed property. The named properties further down are
        /// second views of some of the same IDs.
        /// </summary>
        public class MESHData : ParamSet
        {
            public uint _09B0 { get { return this.GetParamAs<uint>(0x09B0); } set { this.SetParam<uint>(0x09B0, value); } }
            public uint _09C7 { get { return this.GetParamAs<uint>(0x09C7); } set { this.SetParam<uint>(0x09C7, value); } }
            public int _08B1 { get { return this.GetParamAs<int>(0x08B1); } set { this.SetParam<int>(0x08B1, value); } }
            public int _08B2 { get { return this.GetParamAs<int>(0x08B2); } set { this.SetParam<int>(0x08B2, value); } }
            public int _08B3 { get { return this.GetParamAs<int>(0x08B3); } set { this.SetParam<int>(0x08B3, value); } }
            public int _08B4 { get { return this.GetParamAs<int>(0x08B4); } set { this.SetParam<int>(0x08B4, value); } }
            public int _08B5 { get { return this.GetParamAs<int>(0x08B5); } set { this.SetParam<int>(0x08B5, value); } }
            public int _08C0 { get { return this.GetParamAs<int>(0x08C0); } set { this.SetParam<int>(0x08C0, value); } }
            public int _08C1 { get { return this.GetParamAs<int>(0x08C1); } set { this.SetParam<int>(0x08C1, value); } }
            public int _08CD { get { return this.GetParamAs<int>(0x08CD); } set { this.SetParam<int>(0x08CD, value); } }
            public uint _09C2 { get { return this.GetParamAs<uint>(0x09C2); } set { this.SetParam<uint>(0x09C2, value); } }

            /// <summary>
            /// Writing IndexMATE also changes _08B1, and the same holds for each later alias and
            /// its ID. 0x08B5, 0x09B0 and 0x09C7 have no alias.
            /// </summary>
            public int IndexMATE { get { return this.GetParamAs<int>(0x08B1); } set { this.SetParam<int>(0x08B1, value); } }
            public int IndexREND { get { return this.GetParamAs<int>(0x08B2); } set { this.SetParam<int>(0x08B2, value); } }
            public int IndexSHAD { get { return this.GetParamAs<int>(0x08B3); } set { this.SetParam<int>(0x08B3, value); } }
            public int IndexTSET { get { return this.GetParamAs<int>(0x08B4); } set { this.SetParam<int>(0x08B4, value); } }
            public int IndexVSET { get { return this.GetParamAs<int>(0x08C0); } set { this.SetParam<int>(0x08C0, value); } }
            public int IndexPSET { get { return this.GetParamAs<int>(0x08C1); } set { this.SetParam<int>(0x08C1, value); } }
            public int Fixed1_0 { get { return this.GetParamAs<int>(0x08CD); } set { this.SetParam<int>(0x08CD, value); } }
            public uint Fixed2_0 { get { return this.GetParamAs<uint>(0x09C2); } set { this.SetParam<uint>(0x09C2, value); } }
        }
    }
}
