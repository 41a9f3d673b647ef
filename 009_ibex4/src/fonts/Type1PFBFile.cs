/*
 * Reads a PFB font file. First load pulls in the bytes, then parse splits them into an ASCII
 * segment, an encrypted segment and an optional fixed-content segment, each preceded by a header
 * and a length. getFontData joins the segments back together in that order, and getLength1 to
 * getLength3 report their sizes. A raw-format file is only logged, which leaves every segment
 * unset.
 */
using ibex4.constants;
using ibex4.logging;
using ibex4.renderer;
using System;
using System.IO;

namespace ibex4.fonts
{
    internal class Type1PFBFile : LowLevelFile
    {
        public Type1PFBFile load(FRenderingContext rc, string file_name)
        {
            loadData(rc, file_name);
            return this;
        }

        public void parse()
        {
            // Resets the cursor so parsing always starts at the first byte and can be repeated.
            m_offset = 0;

            // A first byte of 0x80 marks the PC segmented layout; any other value is treated as
            // raw.
            if (readUnsignedByte() == 0x80)
            {
                _format = type1_pdb_format.pc;
            }
            else
            {
                _format = type1_pdb_format.raw;
            }

            switch (_format)
            {
                case type1_pdb_format.pc:
                    parsePC();
                    break;
                case type1_pdb_format.raw:
                default:
                    parseRAW();
                    break;
            }
        }

        private void parseRAW()
        {
            Logger.getLogger().info("RAW format Type 1 font files are not supported");
        }

        private void parsePC()
        {
            // Skips the segment type byte after the 0x80 marker without checking it.
            readUnsignedByte();

            int size = readType1DWORD();
            _ascii_segment = readSegment(size);

            // Skips the marker and type bytes of the next segment header.
            readUnsignedByte();
            readUnsignedByte();

            size = readType1DWORD();
            _encrypted_segment = readSegment(size);

            readUnsignedByte();
            readUnsignedByte();

            size = readType1DWORD();
            // A zero or negative third length leaves this segment null, so getFontData writes two
            // segments and getLength3 returns 0.
            if (size > 0)
            {
                _fixed_content_segment = readSegment(size);
            }
        }

        private byte[] readSegment(int size)
        {
            // Rejects negative lengths and any length that runs past the data. For example, with
            // 100 bytes left, a size of 120 throws before anything is copied.
            if (size < 0 || size > _data.Length - m_offset)
            {
                throw new InvalidDataException("Type 1 segment length " + size + " exceeds the font data");
            }
            byte[] segment = new byte[size];
            Array.Copy(_data, m_offset, segment, 0, size);
            // Moves the cursor past the segment so the next header read starts right after it.
            m_offset += size;
            return segment;
        }

        public byte[] getFontData()
        {
            // Capacity is the total of all segment lengths, counting an absent third segment as 0.
            MemoryStream stream = new MemoryStream(_ascii_segment.Length + _encrypted_segment.Length + (_fixed_content_segment != null ? _fixed_content_segment.Length : 0));

            stream.Write(_ascii_segment, 0, _ascii_segment.Length);
            stream.Write(_encrypted_segment, 0, _encrypted_segment.Length);
            if (_fixed_content_segment != null)
            {
                stream.Write(_fixed_content_segment, 0, _fixed_content_segment.Length);
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Returns 0 while the segment is unset, as happens before parse or after a raw-format
        /// parse.
        /// </summary>
        public int getLength1()
        {
            if (_ascii_segment != null)
            {
                return _ascii_segment.Length;
            }
            return 0;
        }

        public int getLength2()
        {
            if (_encrypted_segment != null)
            {
                return _encrypted_segment.Length;
            }
            return 0;
        }

        public int getLength3()
        {
            if (_fixed_content_segment != null)
            {
                return _fixed_content_segment.Length;
            }
            return 0;
        }

        /// <summary>
        /// Set by parse from the first byte; segments are read only for the pc format.
        /// </summary>
        private type1_pdb_format _format;
        private byte[] _ascii_segment;
        private byte[] _encrypted_segment;
        private byte[] _fixed_content_segment;
    }
}
