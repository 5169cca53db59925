/*
 * Wraps a single 0x89BA byte-array param.
 */
namespace Models.Aqo
{
    public class VTXL : BaseData
    {
        public byte[] _89BA
        {
            get { return GetParamAs<byte[]>(0x89BA); }
            set { SetParam<byte[]>(0x89BA, value); }
        }

        /// <summary>
        /// Same param as _89BA; writing either changes both.
        /// </summary>
        public byte[] VertexData
        {
            get { return GetParamAs<byte[]>(0x89BA); }
            set { SetParam<byte[]>(0x89BA, value); }
        }

        public VTXL() : base() { }

        public VTXL(byte[] data)
        {
            InitParams(data);
        }
    }
}
