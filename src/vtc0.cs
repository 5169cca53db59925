namespace Models.Aqo
{
    /// <summary>
    /// One chunk of the file: Size counts SubType and the body in Data; DataObj is the parsed
    /// block.
    /// </summary>
    public class vtc0
    {
        public long Position { get; set; }

        public string Type { get; set; }

        public int Size { get; set; }

        public string SubType { get; set; }

        public byte[] Data { get; set; }

        public BaseData DataObj { get; set; }

        public vtc0() { }

        /// <summary>
        /// A chunk named after the block's class, holding the block encoded as it is now.
        /// </summary>
        public vtc0(BaseData block)
        {
            Type = @"vtc0";
            SubType = block.GetType().Name;
            DataObj = block;
            Data = block.ToBytes();
            Size = Data.Length + 4;
        }
    }
}
