using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Models.Aqo
{
    public class ParamSet
    {
        public List<Param> Params { get; set; }

        public ParamSet()
        {
            Params = new List<Param>();
        }

        /// <summary>
        /// The value of the first param with the id, default(T) when there is none. Numbers
        /// convert between .NET types, and arrays are viewed as arrays of T's element type over the
        /// same bytes; an array that is already a T is the stored array itself.
        /// </summary>
        public T GetParamAs<T>(ushort id)
        {
            var p = Params.FirstOrDefault(i => i.ID == id);
            if (p == null)
                return default(T);
            if (p.Value is T)
                return (T)p.Value;
            if (p.Value is Array)
                return (T)(object)ConvertArray((Array)p.Value, typeof(T).GetElementType());
            return (T)Convert.ChangeType(p.Value, typeof(T));
        }

        /// <summary>
        /// Replaces the value of the first param with the id, or appends a new param.
        /// </summary>
        public void SetParam<T>(ushort id, T value)
        {
            var p = Params.FirstOrDefault(i => i.ID == id);
            if (p == null)
                Params.Add(new Param(id, value));
            else
                p.Value = value;
        }

        /// <summary>
        /// Copies the bytes of an array of numbers into a new array of another element type.
        /// </summary>
        public static Array ConvertArray(Array a, Type elem)
        {
            var n = Buffer.ByteLength(a);
            var r = Array.CreateInstance(elem, n / Marshal.SizeOf(elem));
            Buffer.BlockCopy(a, 0, r, 0, n);
            return r;
        }
    }
}
