/*
 * Converts a byte block into parameters and splits them into UNRMData groups separated by 0x00FE.
 * 0x00FC and 0x00FD are dropped, and unknown IDs are rejected with an exception. Five IDs are
 * accepted: three are read as arrays of unsigned values and two as single unsigned values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models.Aqo
{
    public class UNRM : BaseData
    {
        public UNRMData[] Data { get; set; }

        public UNRM(byte[] data)
        {
            InitParams(data);

            // Because ToArray drains the iterator here, a rejected ID surfaces as an exception
            // from new UNRM(data) instead of later.
            Data = GenerateData.ToArray();
        }

        public IEnumerable<UNRMData> GenerateData
        {
            get
            {
                var setData = new UNRMData();
                foreach (var param in Params)
                {
                    switch (param.ID)
                    {
                        case 0x00FC:
                        case 0x00FD:
                            {
                                break;
                            }
                        // Each 0x00FE hands back the current group and starts a new one, even if
                        // the current group is empty.
                        case 0x00FE:
                            {
                                //end of group
                                yield return setData;
                                setData = new UNRMData();
                                break;
                            }
                        case 0x09DA:
                        case 0x89DB:
                        case 0x09DC:
                        case 0x89DD:
                        case 0x89DE:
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
                // Returns the group left open at the end. For IDs [0x09DA, 0x89DB] with no 0x00FE,
                // the result is a single group holding both.
                yield return setData;
            }
        }

        public class UNRMData : ParamSet
        {
            public uint _09DA
            {
                get { return GetParamAs<uint>(0x09DA); }
                set { SetParam<uint>(0x09DA, value); }
            }

            /// <summary>
            /// Like _89DD and _89DE, this property reads its ID as uint[], while _09DA and _09DC
            /// are single uint values.
            /// </summary>
            public uint[] _89DB
            {
                get { return GetParamAs<uint[]>(0x89DB); }
                set { SetParam<uint[]>(0x89DB, value); }
            }
            
            public uint _09DC
            {
                get { return GetParamAs<uint>(0x09DC); }
                set { SetParam<uint>(0x09DC, value); }
            }

            public uint[] _89DD
            {
                get { return GetParamAs<uint[]>(0x89DD); }
                set { SetParam<uint[]>(0x89DD, value); }
            }

            public uint[] _89DE
            {
                get { return GetParamAs<uint[]>(0x89DE); }
                set { SetParam<uint[]>(0x89DE, value); }
            }
            
        }
    }
}
