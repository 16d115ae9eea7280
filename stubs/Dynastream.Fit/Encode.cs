// Stand-in for the Garmin FIT SDK (Dynastream.Fit): the FIT file encoder. Messages are kept in
// memory; Close writes the whole file to the stream: the 14-byte header (with data size and
// header CRC), the definition and data messages (little-endian, local message type 0, a new
// definition whenever the message layout changes), and the file CRC. The stream stays open.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Dynastream.Fit
{
    public class Encode
    {
        const byte HeaderSize = 14;
        const byte ProtocolVersion = 0x10; // 1.0
        const ushort ProfileVersion = 2100; // 21.00

        static readonly ushort[] CrcTable =
        {
            0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401,
            0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400
        };

        Stream stream;
        MemoryStream records;
        byte[] lastDefinition;

        public Encode()
        {
        }

        public Encode(Stream fitStream)
        {
            Open(fitStream);
        }

        public void Open(Stream fitStream)
        {
            stream = fitStream;
            records = new MemoryStream();
            lastDefinition = null;
        }

        public void Write(Mesg mesg)
        {
            MemoryStream def = new MemoryStream();
            def.WriteByte(0x40); // definition message, local message type 0
            def.WriteByte(0); // reserved
            def.WriteByte(0); // little-endian
            def.Write(BitConverter.GetBytes(mesg.Num));
            def.WriteByte((byte)mesg.Fields.Count);
            foreach (var field in mesg.Fields)
            {
                def.WriteByte(field.Key);
                def.WriteByte((byte)field.Value.data.Length);
                def.WriteByte(field.Value.baseType);
            }
            byte[] definition = def.ToArray();
            if (lastDefinition == null || !definition.SequenceEqual(lastDefinition))
            {
                records.Write(definition);
                lastDefinition = definition;
            }

            records.WriteByte(0x00); // data message, local message type 0
            foreach (var field in mesg.Fields)
            {
                records.Write(field.Value.data);
            }
        }

        public void Close()
        {
            byte[] data = records.ToArray();
            byte[] header = new byte[HeaderSize];
            header[0] = HeaderSize;
            header[1] = ProtocolVersion;
            BitConverter.GetBytes(ProfileVersion).CopyTo(header, 2);
            BitConverter.GetBytes((uint)data.Length).CopyTo(header, 4);
            Encoding.ASCII.GetBytes(".FIT").CopyTo(header, 8);
            BitConverter.GetBytes(Crc(0, header, 12)).CopyTo(header, 12);

            ushort fileCrc = Crc(Crc(0, header, HeaderSize), data, data.Length);
            stream.Write(header);
            stream.Write(data);
            stream.Write(BitConverter.GetBytes(fileCrc));
            stream.Flush();
        }

        // FIT CRC-16, four bits at a time.
        static ushort Crc(ushort crc, byte[] bytes, int count)
        {
            for (int i = 0; i < count; i++)
            {
                byte b = bytes[i];
                ushort tmp = CrcTable[crc & 0xF];
                crc = (ushort)((crc >> 4) & 0x0FFF);
                crc = (ushort)(crc ^ tmp ^ CrcTable[b & 0xF]);
                tmp = CrcTable[crc & 0xF];
                crc = (ushort)((crc >> 4) & 0x0FFF);
                crc = (ushort)(crc ^ tmp ^ CrcTable[(b >> 4) & 0xF]);
            }
            return crc;
        }
    }
}
