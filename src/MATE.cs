/*
 * Reads a byte buffer into the inherited Params list through InitParams, then splits that flat
 * list into MATEData groups at each parameter with ID 254. Data is filled in the constructor, so
 * an ID outside the accepted list makes construction throw. MATEData reads and writes the accepted
 * IDs as typed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace Models.Aqo
{
    public class MATE : BaseData
    {
        public MATEData[] Data { get; set; }

        public MATE(byte[] data)
        {
            this.InitParams(data);
            // ToArray runs the lazy iterator once. It must come after InitParams because
            // GenerateData walks Params.
            Data = this.GenerateData.ToArray();
        }

        /// <summary>
        /// Every read walks Params again and builds new MATEData objects. It yields one more group
        /// than there are 254 markers. IDs 252, 0x0934, 0x0A35, 254, 0x0934 give a group of two,
        /// then a group of one. An empty Params gives one empty group.
        /// </summary>
        public IEnumerable<MATEData> GenerateData
        {
            get
            {
                MATEData tData = new MATEData();
                foreach (var p in this.Params)
                {
                    switch (p.ID)
                    {
                        // IDs 252 and 253 are skipped and do not start a group.
                        case 252:
                        case 253:
                            break;
                        case 254:
                            yield return tData;
                            tData = new MATEData();
                            break;
                        case 0x0934:
                        case 0x0937:
                        case 0x0938:
                        case 0x0239:
                        case 0x023A:
                        case 0x0A36:
                        case 0x0A35:
                        case 0x4A30:
                        case 0x4A31:
                        case 0x4A32:
                        case 0x4A33:
                            tData.Params.Add(p);
                            break;
                        default:
                            // Any other ID stops enumeration with a plain Exception that carries
                            // no message.
                            throw new Exception();
                    }
                }
                // Yields the trailing group even when it is empty, for example after a final 254.
                yield return tData;
            }
        }

        public class MATEData : ParamSet
        {
            public Vector4 _4A30 { get { return this.GetParamAs<Vector4>(0x4A30); } set { this.SetParam<Vector4>(0x4A30, value); } }
            public Vector4 _4A31 { get { return this.GetParamAs<Vector4>(0x4A31); } set { this.SetParam<Vector4>(0x4A31, value); } }
            public Vector4 _4A32 { get { return this.GetParamAs<Vector4>(0x4A32); } set { this.SetParam<Vector4>(0x4A32, value); } }
            public Vector4 _4A33 { get { return this.GetParamAs<Vector4>(0x4A33); } set { this.SetParam<Vector4>(0x4A33, value); } }
            public uint _0934 { get { return this.GetParamAs<uint>(0x0934); } set { this.SetParam<uint>(0x0934, value); } }
            public float _0A35 { get { return this.GetParamAs<float>(0x0A35); } set { this.SetParam<float>(0x0A35, value); } }
            public float _0A36 { get { return this.GetParamAs<float>(0x0A36); } set { this.SetParam<float>(0x0A36, value); } }
            public uint _0937 { get { return this.GetParamAs<uint>(0x0937); } set { this.SetParam<uint>(0x0937, value); } }
            public uint _0938 { get { return this.GetParamAs<uint>(0x0938); } set { this.SetParam<uint>(0x0938, value); } }
            public string _023A { get { return this.GetParamAs<string>(0x023A); } set { this.SetParam<string>(0x023A, value); } }
            public string _0239 { get { return this.GetParamAs<string>(0x0239); } set { this.SetParam<string>(0x0239, value); } }
        }
    }
}
