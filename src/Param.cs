namespace Models.Aqo
{
    /// <summary>
    /// One tagged value of a chunk body: the low byte of ID is the tag, the high byte the value's
    /// type, which decides how the value is encoded.
    /// </summary>
    public class Param
    {
        public ushort ID { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// A marker (0xFC, 0xFD, 0xFE) carries no value.
        /// </summary>
        public Param(ushort id)
        {
            ID = id;
        }

        public Param(ushort id, object value)
        {
            ID = id;
            Value = value;
        }
    }
}
