/*
 * Parses a byte buffer through InitParams and splits the parameters into SHADData groups at each
 * ID 254 marker. Only 0x0990, 0x0291, 0x0292 and 0x0993 are accepted. Any other ID apart from 252
 * and 253 makes the constructor throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace Models.Aqo
{
    public class SHAD : BaseData
    {
        public SHADData[] Data { get; set; }

        public SHAD(byte[] data)
        {
            this.InitParams(data);
            Data = this.GenerateData.ToArray();
        }

        public IEnumerable<SHADData> GenerateData
        {
            get
            {
                SHADData tData = new SHADData();
                foreach (var p in this.Params)
                {
                    switch (p.ID)
                    {
                        case 252:
                        case 253:
                            break;
                        case 254:
                            // Closes the current group. A buffer with k such markers yields k + 1
                            // SHADData entries.
                            yield return tData;
                            tData = new SHADData();
                            break;
                        case 0x0990:
                        case 0x0291:
                        case 0x0292:
                        case 0x0993:
                            tData.Params.Add(p);
                            break;
                        default:
                            throw new Exception();
                    }
                }
                // Yields the final group, which is empty if the buffer ends on a 254 marker or
                // holds no parameters.
                yield return tData;
            }
        }

        /// <summary>
        /// 0x0291 and 0x0292 are read and written as strings, and 0x0990 and 0x0993 as uint.
        /// </summary>
        public class SHADData : ParamSet
        {
            public uint _0990 { get { return this.GetParamAs<uint>(0x0990); } set { this.SetParam<uint>(0x0990, value); } }
            public string _0291 { get { return this.GetParamAs<string>(0x0291); } set { this.SetParam<string>(0x0291, value); } }
            public string _0292 { get { return this.GetParamAs<string>(0x0292); } set { this.SetParam<string>(0x0292, value); } }
            public uint _0993 { get { return this.GetParamAs<uint>(0x0993); } set { this.SetParam<uint>(0x0993, value); } }
        }
    }
}
