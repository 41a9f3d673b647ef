/*
 * Holds a whole font file as a byte array with a single cursor, m_offset, that every read and
 * write shares. Methods without a position argument read or write at the cursor and advance it;
 * those taking pos leave it where it is. The unprefixed readers and the put methods are big-endian
 * for TrueType, and the readType1 readers are little-endian. Writes go into the same array, so it
 * must already be long enough for them.
 */
using System;
using System.IO;
using System.Text;
using ibex4.renderer;

namespace ibex4.fonts
{
    /// <summary>
    /// A font file held in memory with a read/write position. TrueType values are big-endian;
    /// the Type1 (PFM/PFB) values are little-endian, as Windows writes them.
    /// </summary>
    internal class LowLevelFile
    {
        protected byte[] _data;
        protected int m_offset;

        /// <summary>
        /// Reads the whole file into memory and puts the cursor back at the start.
        /// </summary>
        protected void loadData(FRenderingContext rc, string fileName)
        {
            _data = File.ReadAllBytes(fileName);
            m_offset = 0;
        }

        /// <summary>
        /// Keeps the caller's array itself, so the put methods change the caller's bytes.
        /// </summary>
        protected void loadData(FRenderingContext rc, byte[] data)
        {
            _data = data;
            m_offset = 0;
        }

        public byte[] getData()
        {
            return _data;
        }

        public int getOffset()
        {
            return m_offset;
        }

        public void setOffset(int offset)
        {
            m_offset = offset;
        }

        public int readUnsignedByte()
        {
            return _data[m_offset++];
        }

        public byte readByte()
        {
            return _data[m_offset++];
        }

        /// <summary>
        /// Reads at an absolute position without moving the cursor; for example, bytes 0x12 0x34
        /// give 0x1234.
        /// </summary>
        public int readUnsignedShort(int pos)
        {
            return (_data[pos] << 8) | _data[pos + 1];
        }

        /// <summary>
        /// The cast makes values above 0x7FFF negative; for example, 0xFFFE gives -2.
        /// </summary>
        public short readShort(int pos)
        {
            return (short)readUnsignedShort(pos);
        }

        public int readUnsignedShort()
        {
            int v = readUnsignedShort(m_offset);
            m_offset += 2;
            return v;
        }

        public short readShort()
        {
            return (short)readUnsignedShort();
        }

        public int readUnsignedFWord()
        {
            return readUnsignedShort();
        }

        /// <summary>
        /// A 16-bit offset from the start of the table that holds it.
        /// </summary>
        public int readOffset()
        {
            return readUnsignedShort();
        }

        public long readUnsignedLong()
        {
            // Each byte is widened to long before the shift, so a high first byte stays positive;
            // for example, FF FF FF FF gives 4294967295.
            long v = ((long)_data[m_offset] << 24) | ((long)_data[m_offset + 1] << 16) | ((long)_data[m_offset + 2] << 8) | _data[m_offset + 3];
            m_offset += 4;
            return v;
        }

        public long readLong()
        {
            // Truncating to int first turns the top bit into the sign, so FF FF FF FF gives -1.
            return (int)readUnsignedLong();
        }

        /// <summary>
        /// A 16.16 fixed point number, such as the post table's italic angle.
        /// </summary>
        public double readFixed1616()
        {
            // The high 16 bits hold the signed integer part and the low 16 bits hold the fraction.
            // For example, 0xFFF48000 is -753664, which divided by 65536 gives -11.5.
            return readLong() / 65536.0;
        }

        public string readString(int len)
        {
            // Latin-1 maps each byte to the char of the same value, one char per byte.
            string s = Encoding.Latin1.GetString(_data, m_offset, len);
            m_offset += len;
            return s;
        }

        /// <summary>
        /// A UTF-16BE string of len bytes, as the name table holds for Unicode platforms.
        /// </summary>
        public string readUnicodeString(int len)
        {
            string s = Encoding.BigEndianUnicode.GetString(_data, m_offset, len);
            m_offset += len;
            return s;
        }

        public string read4ByteAnsiString()
        {
            return readString(4);
        }

        public string readZeroTerminatedString()
        {
            // Scans to the zero byte or to the end of the array. The cursor then moves past the
            // terminator, but never beyond the data when no terminator is found.
            int end = m_offset;
            while (end < _data.Length && _data[end] != 0)
            {
                end++;
            }
            string s = Encoding.Latin1.GetString(_data, m_offset, end - m_offset);
            m_offset = Math.Min(end + 1, _data.Length);
            return s;
        }

        public int readType1WORD()
        {
            // Low byte first; for example, 0x34 0x12 gives 0x1234.
            int v = _data[m_offset] | (_data[m_offset + 1] << 8);
            m_offset += 2;
            return v;
        }

        public int readType1SHORT()
        {
            // Reads the same bytes as readType1WORD and sign-extends them through short, so FF FF
            // gives -1.
            return (short)readType1WORD();
        }

        public int readType1DWORD()
        {
            // Little-endian, with the last byte shifted into the sign bit, so large values come
            // out negative.
            int v = _data[m_offset] | (_data[m_offset + 1] << 8) | (_data[m_offset + 2] << 16) | (_data[m_offset + 3] << 24);
            m_offset += 4;
            return v;
        }

        public void putByte(int pos, byte b)
        {
            _data[pos] = b;
        }

        public void putUShort(int pos, int v)
        {
            _data[pos] = (byte)(v >> 8);
            _data[pos + 1] = (byte)v;
        }

        public void putUShort(int v)
        {
            putUShort(m_offset, v);
            m_offset += 2;
        }

        public void putULong(int pos, int v)
        {
            _data[pos] = (byte)(v >> 24);
            _data[pos + 1] = (byte)(v >> 16);
            _data[pos + 2] = (byte)(v >> 8);
            _data[pos + 3] = (byte)v;
        }

        public void putULong(int v)
        {
            putULong(m_offset, v);
            m_offset += 4;
        }

        public void putString(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                // Only the low byte of each char is kept, so chars above 0xFF lose their high
                // bits.
                _data[m_offset++] = (byte)s[i];
            }
        }

        /// <summary>
        /// Writes zero bytes up to the next multiple of 4, where each TrueType table starts.
        /// </summary>
        public void pad4()
        {
            // For example, offset 13 writes three zero bytes to reach 16, and an offset already on
            // a multiple of 4 writes nothing.
            while (m_offset % 4 != 0)
            {
                _data[m_offset++] = 0;
            }
        }

        /// <summary>
        /// The sfnt version 1.0 that starts a TrueType file.
        /// </summary>
        public void writeSignature()
        {
            putULong(0x00010000);
        }
    }
}
