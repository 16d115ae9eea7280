// Stand-in for the Garmin FIT SDK (Dynastream.Fit): a FIT message, its global message number and
// the fields that have been set, each as FIT field number, base type and little-endian bytes.
// Only set fields are written, so unset fields need no invalid values.
using System;
using System.Collections.Generic;
using System.Text;

namespace Dynastream.Fit
{
    public class Mesg
    {
        // FIT base type bytes.
        internal const byte Enum = 0x00;
        internal const byte UInt8 = 0x02;
        internal const byte String = 0x07;
        internal const byte UInt16 = 0x84;
        internal const byte SInt32 = 0x85;
        internal const byte UInt32 = 0x86;
        internal const byte UInt32z = 0x8C;

        internal readonly ushort Num;
        internal readonly SortedDictionary<byte, (byte baseType, byte[] data)> Fields = new SortedDictionary<byte, (byte, byte[])>();

        protected Mesg(ushort num)
        {
            Num = num;
        }

        protected void SetByte(byte field, byte baseType, byte value)
        {
            Fields[field] = (baseType, new[] { value });
        }

        protected void SetUInt16(byte field, ushort value)
        {
            Fields[field] = (UInt16, BitConverter.GetBytes(value));
        }

        protected void SetUInt32(byte field, byte baseType, uint value)
        {
            Fields[field] = (baseType, BitConverter.GetBytes(value));
        }

        protected void SetSInt32(byte field, int value)
        {
            Fields[field] = (SInt32, BitConverter.GetBytes(value));
        }

        // UTF-8, null-terminated.
        protected void SetString(byte field, string value)
        {
            byte[] text = Encoding.UTF8.GetBytes(value);
            byte[] data = new byte[text.Length + 1];
            text.CopyTo(data, 0);
            Fields[field] = (String, data);
        }
    }
}
