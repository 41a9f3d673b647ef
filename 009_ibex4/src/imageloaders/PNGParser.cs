/*
 * Walks the chunks of PNG bytes held by BinaryFileReader and copies out what a loader needs: the
 * IHDR fields, palette bytes, fully transparent palette indices, DPI, and all IDAT payloads joined
 * into one stream. Callers construct it with the data and call IterateOverSegments before reading
 * the public fields. Each grab method reads from the shared _offset, which the loop then moves to
 * the next chunk.
 */
using System;
using System.IO;
using ibex4.renderer;
using ibex4.utils.security;
using ibex4.io;
using ibex4.logical;
using ibex4.constants;
using ibex4.utils;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.utils.helpers;
using ibex4.formattingobjects;
namespace ibex4.imageloaders;
class PNGParser : BinaryFileReader{
		public static readonly byte[] PNG = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
		public ExtendedList<Object> paletteIndicesWhichAreTransparent;
		public MemoryStream idat_segments_in_stream = new MemoryStream();
		public int colorType;
		public int bitDepth;
		public int dpiXaxis;
		public int dpiYaxis;
		public byte[] paletteColorData;
		public int width;
		public int height;
		public bool interlaced;
		public PNGParser(byte[] data, string fileName)
			: base(data, fileName)
		{
		}
		/// <summary>
		/// Each chunk is a 4-byte length, a 4-byte name, the data and a 4-byte CRC. segEnd is
		/// computed first, so a 13-byte IHDR starting at offset 8 ends at 8+4+4+13+4 = 33.
		/// </summary>
		public void IterateOverSegments() {
			int segLenOffset = 4; //LengthOffset
			int segNameOffset = 4;
			int segCrcOffset = 4; //CrcOffset
			bool endFound = false; // have we found the end of the PNG stream?
			idat_segments_in_stream.Position = 0;
			// Starts after the leading signature bytes, whose count is PNG.Length.
			_offset = PNG.Length;
			while (!endFound) {
				int segStart = _offset;
				int segLength = readSignedLong32(); // read data segment length
				// Data that ends before a chunk name stops the walk without reaching IEND.
				if (_offset >= m_data.Length - 1) {
					return;
				}
				// Rejects a negative length, such as a length field with its top bit set read as
				// signed, and any length that runs past the data.
				if (segLength < 0 || segLength > m_data.Length - _offset - segNameOffset) {
					throw new PNGFormatException(getFileName(), "PNG file has a segment length which exceeds the file size");
				}
				int segEnd = segStart + segLenOffset + segNameOffset + segLength + segCrcOffset;
				string name = "" + (char)m_data[_offset++] + (char)m_data[_offset++] + (char)m_data[_offset++] + (char)m_data[_offset++];
				if ("IHDR".Equals(name)) {
					grabIHDR();
				} else if ("IEND".Equals(name)) {
					endFound = true;
				} else if ("IDAT".Equals(name)) {
					grabIDAT(segLength);
				} else if ("PLTE".Equals(name)) {
					grabPLTE(segLength);
				} else if ("pHYs".Equals(name)) {
					grabPHYS(segLength);
				} else if ("tRNS".Equals(name)) {
					grabTRNS(segLength);
				}
				// Jumps to segEnd however much the grab method read, which also skips the CRC.
				_offset = segEnd;
			}
		}
		void grabPLTE(int segLen) {
			paletteColorData = new byte[segLen];
			Array.Copy(m_data, _offset, paletteColorData, 0, segLen);
		}
		/// <summary>
		/// Pixels per unit are multiplied by 0.0254, so 3780 per metre becomes 96 DPI. Unit 0 is
		/// converted the same way as unit 1, and any other unit leaves the DPI fields unchanged.
		/// </summary>
		void grabPHYS(int segLen) {
			double xppu = (int)readUnsignedLong32();
			double yppu = (int)readUnsignedLong32();
			int units = readByte();
			if (units == 1) {
				this.dpiXaxis = (int)Math.Round(xppu * 0.0254,0);
				this.dpiYaxis = (int)Math.Round(yppu * 0.0254,0);
			} else if (units == 0) {
				this.dpiXaxis = (int)Math.Round(xppu * 0.0254,0);
				this.dpiYaxis = (int)Math.Round(yppu * 0.0254,0);
			} else {
				Logger.getLogger().info("png file '" + getFileName() + "' does not contain a dpi value");
			}
		}
		/// <summary>
		/// Depends on IHDR having been read first to know colorType. Each zero byte marks that
		/// palette index as transparent, so the bytes 255, 0, 128 mark index 1.
		/// </summary>
		void grabTRNS(int segLen) {
			if (this.colorType != 3) {
				return;
			}
			for (int i = 0; i < segLen ; i++) {
				if (this.readByte() == 0) {
					//transparent pixel found
					if (this.paletteIndicesWhichAreTransparent == null) {
						this.paletteIndicesWhichAreTransparent = new ExtendedList<Object>();
					}
					this.paletteIndicesWhichAreTransparent.push_back(i);
				}
			}
		}
		void grabIDAT(int segLen) {
			//need to combine all the IDAT's into a single stream
			idat_segments_in_stream.Write(m_data, _offset, segLen);
		}
		void grabIHDR() {
			this.width = readSignedLong32(); //width in pixels
			this.height = readSignedLong32(); //height in pixels
			this.bitDepth = readByte(); //bit depth
			this.colorType = readByte(); //color type
			readByte(); // compression
			readByte(); //filter
			byte interlace = readByte(); //interlace
			if (width == 0) {
				throw new PNGFormatException(getFileName(), "PNG file cannot have zero width in IHDR section");
			}
			if (height == 0) {
				throw new PNGFormatException(getFileName(), "PNG file cannot have zero height in IHDR section");
			}
			interlaced = (interlace != 0);
		}
	}
