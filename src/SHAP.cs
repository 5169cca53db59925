/*
 * Parses a byte buffer into Params without grouping it into records.
 */
using SlimDX;

namespace Models.Aqo
{
    public class SHAP : BaseData
    {
        public SHAP(byte[] data)
        {
            this.InitParams(data);
        }
    }
}
