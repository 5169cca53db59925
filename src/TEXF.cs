/*
 * Turns a byte block into a list of TEXFData groups, each holding the 0x0280 string parameters
 * found between 0xFE end markers. 0xFC and 0xFD are skipped, and any other ID throws while the
 * constructor fills Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Aqo
{
    public class TEXF : BaseData
    {
        public TEXFData[] Data { get; set; }

        public TEXF(byte[] data)
        {
            InitParams(data);

            Data = GenerateData.ToArray();
        }

        public IEnumerable<TEXFData> GenerateData
        {
            get
            {
                var setData = new TEXFData();
                foreach (var param in Params)
                {
                    switch (param.ID)
                    {
                        case 0xFC:
                        case 0xFD:
                            {
                                break;
                            }
                        case 0xFE:
                            {
                                //end of group
                                yield return setData;
                                setData = new TEXFData();
                                break;
                            }
                        case 0x280:
                            {
                                setData.Params.Add(param);
                                break;
                            }
                        default:
                            {
                                throw new Exception();
                            }
                    }
                }
                // Yields the group still open after the last marker, so a stream ending in 0xFE
                // produces one extra, empty TEXFData.
                yield return setData;
            }
        }

        /// <summary>
        /// 0x0280 is the only ID this group accepts, so this one property covers everything a group
        /// can hold.
        /// </summary>
        public class TEXFData : ParamSet
        {
            public string _0280
            {
                get { return GetParamAs<string>(0x0280); }
                set { SetParam<string>(0x0280, value); }
            }
        }
    }
}
