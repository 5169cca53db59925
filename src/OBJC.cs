/*
 * Exposes the object counts of an OBJC chunk as properties over its parsed params; getters give
 * zero when a tag is absent, and setters replace the value or append the param at the end of
 * Params.
 */
namespace Models.Aqo
{
    /// <summary>
    /// Object counts, straight on the chunk's params as in NDTR; other tags are kept as read.
    /// </summary>
    public class OBJC : BaseData
    {
        /// <summary>
        /// Each tag's high byte is its type: 0x08 params are read as Int32 and 0x09 as UInt32, the
        /// types these properties use.
        /// </summary>
        public int TotalNumVert
        {
            get { return GetParamAs<int>(0x0815); }
            set { SetParam<int>(0x0815, value); }
        }

        public uint TotalNumIndex
        {
            get { return GetParamAs<uint>(0x0914); }
            set { SetParam<uint>(0x0914, value); }
        }

        public int NumVSET1
        {
            get { return GetParamAs<int>(0x0816); }
            set { SetParam<int>(0x0816, value); }
        }

        public uint NumVSET2
        {
            get { return GetParamAs<uint>(0x0924); }
            set { SetParam<uint>(0x0924, value); }
        }

        public uint NumVSET3
        {
            get { return GetParamAs<uint>(0x0925); }
            set { SetParam<uint>(0x0925, value); }
        }

        public uint NumVSET4
        {
            get { return GetParamAs<uint>(0x0917); }
            set { SetParam<uint>(0x0917, value); }
        }

        public OBJC(byte[] data)
        {
            InitParams(data);
        }
    }
}
