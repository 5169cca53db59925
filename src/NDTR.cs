/*
 * Wraps a parameter block that the inherited InitParams builds from the constructor's bytes. It
 * exposes three int-typed parameters by ID through GetParamAs and SetParam, with no grouping.
 */
namespace Models.Aqo
{
    public class NDTR : BaseData
    {
        public int _0801
        {
            get { return GetParamAs<int>(0x0801); }
            set { SetParam<int>(0x0801, value); }
        }

        public int _0802
        {
            get { return GetParamAs<int>(0x0802); }
            set { SetParam<int>(0x0802, value); }
        }

        public int _08FA
        {
            get { return GetParamAs<int>(0x08FA); }
            set { SetParam<int>(0x08FA, value); }
        }

        public NDTR(byte[] data)
        {
            InitParams(data);
        }
    }
}
