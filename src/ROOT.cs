/*
 * A chunk block with no accessors, only its parsed params.
 */
namespace Models.Aqo
{
    public class ROOT : BaseData
    {
        public ROOT(byte[] data)
        {
            this.InitParams(data);
        }
    }
}
