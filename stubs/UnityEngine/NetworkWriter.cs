// Stand-in for the Unity engine: NetworkWriter and NetworkReader, the byte buffer that serialised network data goes through.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// A growing byte buffer. This stand-in's own format, read back by NetworkReader:
    ///   UInt16          2 bytes, low byte first;
    ///   packed UInt32   7 bits a byte, lowest group first, high bit set when more bytes follow
    ///                   (1 to 5 bytes; 0..127 take 1 byte, a negative int cast to UInt32 takes 5);
    ///   string          UInt16 byte count, then that many UTF-8 bytes. Null is written as the
    ///                   empty string (count 0), so it reads back as "", as a null array reads back
    ///                   empty in the generated code. A string over 65535 UTF-8 bytes is refused.
    /// </summary>
    public class NetworkWriter
    {
        private byte[] m_Buffer = new byte[64];
        private int m_Position;

        public NetworkWriter()
        {
        }

        public void Write(UInt16 value)
        {
            Reserve(2);
            m_Buffer[m_Position++] = (byte)value;
            m_Buffer[m_Position++] = (byte)(value >> 8);
        }

        public void WritePackedUInt32(UInt32 value)
        {
            Reserve(5);
            while (value >= 0x80)
            {
                m_Buffer[m_Position++] = (byte)(value | 0x80);
                value >>= 7;
            }
            m_Buffer[m_Position++] = (byte)value;
        }

        public void Write(string value)
        {
            if (value == null)
            {
                Write((UInt16)0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length > UInt16.MaxValue)
            {
                throw new ArgumentException("NetworkWriter: string longer than 65535 UTF-8 bytes", "value");
            }
            Write((UInt16)bytes.Length);
            Reserve(bytes.Length);
            Buffer.BlockCopy(bytes, 0, m_Buffer, m_Position, bytes.Length);
            m_Position += bytes.Length;
        }

        /// <summary>A copy of the bytes written so far.</summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[m_Position];
            Buffer.BlockCopy(m_Buffer, 0, result, 0, m_Position);
            return result;
        }

        private void Reserve(int count)
        {
            int needed = m_Position + count;
            if (needed <= m_Buffer.Length)
            {
                return;
            }
            int size = m_Buffer.Length;
            while (size < needed)
            {
                size *= 2;
            }
            Array.Resize(ref m_Buffer, size);
        }
    }

    /// <summary>
    /// Reads what NetworkWriter wrote, from the start of the given bytes. Reading past the end
    /// throws EndOfStreamException; a packed UInt32 longer than 5 bytes throws InvalidDataException.
    /// </summary>
    public class NetworkReader
    {
        private readonly byte[] m_Buffer;
        private int m_Position;

        public NetworkReader(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            m_Buffer = buffer;
        }

        public UInt16 ReadUInt16()
        {
            Require(2);
            int low = m_Buffer[m_Position++];
            int high = m_Buffer[m_Position++];
            return (UInt16)(low | (high << 8));
        }

        public UInt32 ReadPackedUInt32()
        {
            UInt32 value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                Require(1);
                byte b = m_Buffer[m_Position++];
                value |= (UInt32)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return value;
                }
            }
            throw new InvalidDataException("NetworkReader: packed UInt32 longer than 5 bytes");
        }

        public string ReadString()
        {
            int count = ReadUInt16();
            Require(count);
            string value = Encoding.UTF8.GetString(m_Buffer, m_Position, count);
            m_Position += count;
            return value;
        }

        private void Require(int count)
        {
            if (m_Position + count > m_Buffer.Length)
            {
                throw new EndOfStreamException("NetworkReader: read past the end of the data");
            }
        }
    }
}
