/*
 * Reads a byte block into parameters through the inherited InitParams, then splits the flat
 * parameter list into groups and stores them as an array of NODEData. The grouping happens in
 * GenerateData, which walks Params in order. IDs 0x00FC and 0x00FD are ignored, 0x00FE closes the
 * current group, each accepted ID joins the current group, and any other ID aborts with an
 * exception. NODEData exposes every accepted ID as a typed property, including SlimDX vectors and
 * a matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace Models.Aqo
{
    public class NODE : BaseData
    {
        public NODEData[] Data { get; set; }

        public NODE(byte[] data)
        {
            // GenerateData groups Params, so the bytes have to be taken in by InitParams before it
            // runs.
            InitParams(data);

            // ToArray runs the lazy iterator to the end here, so an unknown ID makes the
            // constructor throw. Data stays a snapshot: later reads of GenerateData build new
            // groups instead of refreshing it.
            Data = GenerateData.ToArray();
        }

        /// <summary>
        /// Each read of this iterator property walks Params again from the start and creates fresh
        /// NODEData objects. A final group is always yielded after the loop, so n end markers give
        /// n+1 groups. For IDs [0x0804, 0x00FE, 0x0806, 0x00FE] the result is {0x0804}, {0x0806}
        /// and an empty trailing group, and an empty Params gives one empty group.
        /// </summary>
        public IEnumerable<NODEData> GenerateData
        {
            get
            {
                var setData = new NODEData();
                foreach (var param in Params)
                {
                    switch (param.ID)
                    {
                        // These IDs belong to no group and are dropped without opening or closing
                        // one.
                        case 0x00FC:
                        case 0x00FD:
                            {
                                break;
                            }
                        case 0x00FE:
                            {
                                //end of group
                                yield return setData;
                                // A new object is needed because the yielded one now belongs to
                                // the caller, and further additions would change a group already
                                // returned.
                                setData = new NODEData();
                                break;
                            }
                        // Param objects are added to the current group in the order they appear in
                        // Params.
                        case 0x020D:
                        case 0x0804:
                        case 0x0806:
                        case 0x080F:
                        case 0x0903:
                        case 0x090B:
                        case 0x090C:
                        case 0xCA0A:
                        case 0x4A07:
                        case 0x4A08:
                        case 0x4A09:
                        case 0x0805:
                            {
                                setData.Params.Add(param);
                                break;
                            }
                        default:
                            {
                                // Any ID outside the lists above stops the whole parse. A new ID
                                // must be listed here, and also given a NODEData accessor if it
                                // needs one.
                                throw new Exception();
                            }
                    }
                }
                yield return setData;
            }
        }

        /// <summary>
        /// Holds one group's parameters, each read and written by ID with the type its property
        /// names.
        /// </summary>
        public class NODEData : ParamSet
        {
            public uint _0903
            {
                get { return GetParamAs<uint>(0x0903); }
                set { SetParam<uint>(0x0903, value); }
            }
            public int _0804
            {
                get { return GetParamAs<int>(0x0804); }
                set { SetParam<int>(0x0804, value); }
            }
            public int _080F
            {
                get { return GetParamAs<int>(0x080F); }
                set { SetParam<int>(0x080F, value); }
            }
            public int _0805
            {
                get { return GetParamAs<int>(0x0805); }
                set { SetParam<int>(0x0805, value); }
            }
            public int _0806
            {
                get { return GetParamAs<int>(0x0806); }
                set { SetParam<int>(0x0806, value); }
            }
            public Vector3 _4A07
            {
                get { return GetParamAs<Vector3>(0x4A07); }
                set { SetParam<Vector3>(0x4A07, value); }
            }
            public Vector3 _4A08
            {
                get { return GetParamAs<Vector3>(0x4A08); }
                set { SetParam<Vector3>(0x4A08, value); }
            }
            public Vector3 _4A09
            {
                get { return GetParamAs<Vector3>(0x4A09); }
                set { SetParam<Vector3>(0x4A09, value); }
            }
            public Matrix _CA0A
            {
                get { return GetParamAs<Matrix>(0xCA0A); }
                set { SetParam<Matrix>(0xCA0A, value); }
            }
            public uint _090B
            {
                get { return GetParamAs<uint>(0x090B); }
                set { SetParam<uint>(0x090B, value); }
            }
            public uint _090C
            {
                get { return GetParamAs<uint>(0x090C); }
                set { SetParam<uint>(0x090C, value); }
            }
            
            public string _020D
            {
                get { return GetParamAs<string>(0x020D); }
                set { SetParam<string>(0x020D, value); }
            }
        }
    }
}
