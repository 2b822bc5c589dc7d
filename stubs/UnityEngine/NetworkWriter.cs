// Stand-in for the Unity engine: NetworkWriter and NetworkReader, the byte buffer that serialised network data goes through.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// A growing byte buffer. This stand-in's own format, read back by NetworkReader:
    ///   UInt16          2 bytes, low byte first;
    ///   packed UInt32   7 bits a byte, lowest group first, high bit set when more bytes follow
    ///                   (0..127 take 1 byte, a negative int cast to UInt32 takes 5);
    ///   string          UInt16 byte count, then that many UTF-8 bytes; null is written as "".
    /// </summary>
    public class NetworkWriter
    {
        readonly List<byte> bytes = new List<byte>();

        public void Write(UInt16 value)
        {
            bytes.Add((byte)value);
            bytes.Add((byte)(value >> 8));
        }

        public void WritePackedUInt32(UInt32 value)
        {
            for (; value >= 0x80; value >>= 7) bytes.Add((byte)(value | 0x80));
            bytes.Add((byte)value);
        }

        public void Write(string value)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(value ?? "");
            Write((UInt16)utf8.Length);
            bytes.AddRange(utf8);
        }

        /// <summary>A copy of the bytes written so far.</summary>
        public byte[] ToArray() { return bytes.ToArray(); }
    }

    /// <summary>Reads what NetworkWriter wrote, from the start of the given bytes.</summary>
    public class NetworkReader
    {
        readonly byte[] buffer;
        int position;

        public NetworkReader(byte[] buffer) { this.buffer = buffer; }

        public UInt16 ReadUInt16()
        {
            int low = buffer[position++], high = buffer[position++];
            return (UInt16)(low | high << 8);
        }

        public UInt32 ReadPackedUInt32()
        {
            UInt32 value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = buffer[position++];
                value |= (UInt32)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
        }

        public string ReadString()
        {
            int count = ReadUInt16();
            position += count;
            return Encoding.UTF8.GetString(buffer, position - count, count);
        }
    }
}
