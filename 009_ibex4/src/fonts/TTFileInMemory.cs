/*
 * Parses a TrueType or OpenType font held in the byte buffer inherited from LowLevelFile, reading
 * one table at a time through the shared cursor m_offset. Each reader first points the cursor at
 * its table's absolute position, taken from m_tableDirectory, so ReadTableDirectory must run
 * first; for a collection it is called at an offset from readTTCCollectionTable. readMaxp,
 * readHhea and readHead then supply the glyph count, metric count and loca format that readHmtx
 * and readLoca depend on. ReadCmap needs the metrics array from readHmtx and, for ANSI width
 * updates, initialiseAnsiWidths. The same buffer can also be built up: setCapacity allocates it,
 * appendFrom copies byte ranges into it, and checksum and header writing go through the table
 * directory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.fonts.truetype.tables;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.fonts
{
	class TTFileInMemory : LowLevelFile
	{
		/// <summary>
		/// Number of fonts in a collection file, read by readTTCCollectionTable and returned by
		/// GetCollectionSize.
		/// </summary>
		private long m_numFontsInCollection;

		/// <summary>
		/// Start offset of each font in a collection, stored from index 0 but addressed 1-based
		/// through getCollectionOffset.
		/// </summary>
		private long[] m_collectionOffsets;

		/// <summary>
		/// Widths for the 256 single-byte codes; created by initialiseAnsiWidths and overwritten
		/// per code while format 4 cmap subtables are read.
		/// </summary>
		private int[] m_ansiWidths;

		/// <summary>
		/// Lowest and highest character codes met while reading cmap subtables; a firstChar of -1
		/// is treated as not yet set.
		/// </summary>
		private ControlData m_controlData;

		private string m_fileName;

		/// <summary>
		/// Set by ReadCmap from the encoding of the last Windows Unicode or symbol subtable it
		/// processes.
		/// </summary>
		private bool m_isSymbolFont;

		/// <summary>
		/// One entry per glyph, holding advance width, left side bearing, loca offset and the
		/// Unicode values mapped to the glyph; sized by readHmtx and indexed by glyph index
		/// everywhere else.
		/// </summary>
		private GlyphMetric[] m_metricsHorizontal;

		private static bool debug = false;

		public const int GLYPHS_IN_MAC_STANDARD_ORDER = 257;

		KerningTable m_kerningTable;
		HeadTable m_headTable;
		MAXPTable m_maxpTable;

		LocaTable m_locaTable;
		private NameTable m_nameTable;
		HorizontalHeaderTable m_horizontalHeaderTable;

		public GPOSTable m_GPOSTable;

		private PCLTTable m_pcltTable;

		private PostTable m_postTable;

		private OS2Table m_os2Table;

		/// <summary>
		/// Entries parsed by ReadTableDirectory; every table reader looks up its start offset here,
		/// so it must be filled before any of them runs.
		/// </summary>
		public TableDirectory m_tableDirectory = new TableDirectory();

		public int getHHEA_Ascender()
		{
			if (m_horizontalHeaderTable == null)
			{
				return 0;
			}
			return m_horizontalHeaderTable.ascender;
		}

		public int getHHEA_Descender()
		{
			if (m_horizontalHeaderTable == null)
			{
				return 0;
			}
			return m_horizontalHeaderTable.descender;
		}

		private bool m_isAdobeRoman;
		/// <summary>
		/// Advance width for each character code found in the cmap, taken from the glyph that the
		/// code maps to; filled by the format 4 and format 12 readers.
		/// </summary>
		private ExtendedMap<int, int> m_widthsForCharacterCode = new ExtendedMap<int, int>();

		private ExtendedMap<object, object> _gsubInputToOutputGlyphIndexMap = new ExtendedMap<object, object>();

		public void setIsAdobeRoman(bool b)
		{
			m_isAdobeRoman = b;
		}

		public TableDirectoryEntry addDirectoryEntry(string name)
		{
			return m_tableDirectory.addDirectoryEntry(name);
		}

		public bool getIsAdobeRoman()
		{
			return m_isAdobeRoman;
		}

		/// <summary>
		/// Glyph 0 is the fallback glyph, so its advance width serves as the default width; 0 is
		/// returned before readHmtx has run or when there are no metrics.
		/// </summary>
		public int getWidthOfNoDefCharacter()
		{
			if (m_metricsHorizontal == null || m_metricsHorizontal.Length == 0)
			{
				return 0;
			}
			return m_metricsHorizontal[0].getWidth();
		}

		public GlyphMetric[] getMetrics()
		{
			return m_metricsHorizontal;
		}

		public NameTable GetNameTable()
		{
			return m_nameTable;
		}

		public bool tableExists(string name)
		{
			return m_tableDirectory.tableExists(name);
		}

		/// <summary>
		/// Before readHead has run there is no units-per-em value, so the number passes through
		/// unchanged.
		/// </summary>
		public int convertToPDFUnits(int n)
		{
			if (m_headTable != null)
			{
				return m_headTable.convertTTFToPDF(n);
			}
			return n;
		}

		public TableDirectoryEntry getTable(string s)
		{
			return m_tableDirectory.getEntry(s);
		}

		public HeadTable getHeadTable()
		{
			return m_headTable;
		}

		public HorizontalHeaderTable getHorizontalHeaderTable()
		{
			return m_horizontalHeaderTable;
		}

		/// <summary>
		/// Allocates a new zeroed buffer of n bytes, replacing any loaded data; appendFrom then
		/// fills it starting at the cursor.
		/// </summary>
		public void setCapacity(int n)
		{
			
			try
			{
				_data = new byte[n];
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
					}

		public int getCapacity()
		{
			if (_data == null)
			{
				return 0;
			}
			return _data.Length;
		}

		public string getFileName()
		{
			return m_fileName;
		}

		/// <summary>
		/// Loads the whole file into the buffer and resets the cursor to its start. Every failure,
		/// including an empty result, is logged and rethrown wrapped in a new IbexException, so an
		/// empty file surfaces as an IbexException whose inner exception is another IbexException.
		/// </summary>
		public void Load(FRenderingContext rc, string fileName)
		{
			m_fileName = fileName;
			try
			{
				loadData(rc, fileName);
				if (_data == null || _data.Length == 0)
				{
					throw new IbexException("Failed to load font data for " + fileName);
				}
				m_offset = 0;
			}
			catch (Exception ex)
			{
				Logger.getLogger().warning(ex);
				throw new IbexException(ex);
			}
		}

		/// <summary>
		/// Same as Load but for bytes already in memory; m_fileName is not set here.
		/// </summary>
		public void load(FRenderingContext rc, byte[] font_data)
		{
			try
			{
				loadData(rc, font_data);
				if (_data == null || _data.Length == 0)
				{
					throw new IbexException("Failed to load font data for in memory font");
				}
				m_offset = 0;
			}
			catch (Exception ex)
			{
				Logger.getLogger().warning(ex);
				throw new IbexException(ex);
			}
		}

		/// <summary>
		/// Parses the offset table and directory at start_offset: 0 for a single font, or a font's
		/// offset inside a collection. The first 4 bytes are skipped, then the table count and
		/// three search fields are read. One 16-byte record follows per table: a 4-character tag,
		/// checksum, absolute table offset and length.
		/// </summary>
		public TableDirectory ReadTableDirectory(int start_offset)
		{
			m_offset = start_offset;
			m_offset += 4;
			m_tableDirectory.setNumTablesRead(readUnsignedShort());
			
			m_tableDirectory.searchRange = readUnsignedShort();
			m_tableDirectory.entrySelector = readUnsignedShort();
			m_tableDirectory.rangeShift = readUnsignedShort();
			for (int i = 0; i < m_tableDirectory.getNumTables(); i++)
			{
				string dest = read4ByteAnsiString();
				TableDirectoryEntry tableDirectoryEntry = m_tableDirectory.addDirectoryEntry(dest);
				tableDirectoryEntry.setTag(dest);
				tableDirectoryEntry.setChecksum(readUnsignedLong());
				tableDirectoryEntry.setOffsetOfTable(readUnsignedLong());
				tableDirectoryEntry.setLength(readUnsignedLong());
			}
			return m_tableDirectory;
		}

		/// <summary>
		/// Skips the 4-byte version and reads only the glyph count, which readHmtx and readLoca use
		/// to size and walk their arrays.
		/// </summary>
		public void readMaxp()
		{
			m_maxpTable = new MAXPTable();
			m_offset = m_tableDirectory.getOffsetForTable("maxp");
			m_offset += 4;
			m_maxpTable.numberOfGlyphs = readUnsignedShort();
		}

		public int getNumberOfGlyphs()
		{
			if (m_maxpTable == null)
			{
				return 0;
			}
			return m_maxpTable.numberOfGlyphs;
		}

		/// <summary>
		/// Reads units per em, the bounding box, style bits and the loca format; 18 bytes are
		/// skipped before units per em and 16 more after it.
		/// </summary>
		public void readHead()
		{
			m_headTable = new HeadTable();
			m_offset = m_tableDirectory.getOffsetForTable("head");
			m_offset += 4;
			m_offset += 4;
			m_offset += 4;
			m_offset += 4;
			m_offset += 2;
			m_headTable.setUnitsPerEM(readUnsignedShort());
			m_offset += 8;
			m_offset += 8;
			m_headTable.xMin = readShort();
			m_headTable.yMin = readShort();
			m_headTable.xMax = readShort();
			m_headTable.yMax = readShort();
			m_headTable.macStyle = readUnsignedShort();
			m_headTable.smallestReadablePX = readUnsignedShort();
			// Skips 2 bytes and reads the loca format flag; any non-zero value is stored as 1,
			// which selects 32-bit entries in readLoca.
			m_offset += 2;
			if (readShort() == 0)
			{
				m_headTable.formatOfLocaTable = 0;
			}
			else
			{
				m_headTable.formatOfLocaTable = 1;
			}
		}

		/// <summary>
		/// Reads the vertical metrics and the count of long horizontal metrics that readHmtx needs;
		/// the 16 bytes between xMaxExtent and numberOfHMetrics are skipped.
		/// </summary>
		public void readHhea()
		{
			m_horizontalHeaderTable = new HorizontalHeaderTable();
			m_offset = m_tableDirectory.getOffsetForTable("hhea");
			m_offset += 4;
			m_horizontalHeaderTable.ascender = readShort();
			m_horizontalHeaderTable.descender = readShort();
			m_horizontalHeaderTable.lineGap = readFWord();
			m_horizontalHeaderTable.advanceWidthMax = readFWord();
			m_horizontalHeaderTable.minLeftSideBearing = readFWord();
			m_horizontalHeaderTable.minRightSideBearing = readFWord();
			m_horizontalHeaderTable.xMaxExtent = readFWord();
			m_offset += 2;
			m_offset += 2;
			m_offset += 2;
			m_offset += 2;
			m_offset += 2;
			m_offset += 2;
			m_offset += 2;
			m_offset += 2;
			m_horizontalHeaderTable.numberOfHMetrics = readUnsignedShort();
		}

		/// <summary>
		/// Fills m_metricsHorizontal using the header stored by readHhea and the glyph count from
		/// readMaxp, so both must run first. The array is sized to the larger of the two counts, so
		/// every glyph index below numberOfGlyphs stays valid in later readers.
		/// </summary>
		public void readHmtx(HorizontalHeaderTable hhea)
		{
			int numberOfGlyphs = getNumberOfGlyphs();
			m_offset = m_tableDirectory.getOffsetForTable("hmtx");
			int metricCount = Math.Max(m_horizontalHeaderTable.numberOfHMetrics, numberOfGlyphs);
			m_metricsHorizontal = new GlyphMetric[metricCount];
			for (int i = 0; i < m_metricsHorizontal.Length; i++)
			{
				m_metricsHorizontal[i] = new GlyphMetric();
			}
			
			int glyphIndex = 0;
			var advanceWidth = 0;
			var leftSideBearing = 0;
			// The first numberOfHMetrics glyphs each have their own width and side bearing pair.
			for (; glyphIndex < m_horizontalHeaderTable.numberOfHMetrics; glyphIndex++)
			{
				advanceWidth = readUnsignedFWord();
				leftSideBearing = readUnsignedFWord();
				m_metricsHorizontal[glyphIndex].setWidth(advanceWidth);
				m_metricsHorizontal[glyphIndex].setLSB(leftSideBearing);
			}
			// The remaining glyphs reuse the last pair read: with numberOfHMetrics 3 and 5 glyphs,
			// glyphs 3 and 4 get glyph 2's width and bearing. When numberOfHMetrics is 0, they all
			// get 0.
			for (; glyphIndex < m_metricsHorizontal.Length; glyphIndex++)
			{
				m_metricsHorizontal[glyphIndex].setWidth(advanceWidth);
				m_metricsHorizontal[glyphIndex].setLSB(leftSideBearing);
			}
		}

		/// <summary>
		/// Reads a format 0 cmap body into a map from codes 0 to 255 to one-byte glyph indices. The
		/// caller must leave the cursor just after the format field; the length and language fields
		/// are skipped here.
		/// </summary>
		public ExtendedMap<int, int> readFormat0()
		{
			ExtendedMap<int, int> extendedMap = new ExtendedMap<int, int>();
			m_offset += 2;
			m_offset += 2;
			for (int i = 0; i < 256; i++)
			{
				extendedMap[i] = readUnsignedByte();
			}
			return extendedMap;
		}

		/// <summary>
		/// Records that unicodeCode maps to this glyph; glyph indices outside the metrics array are
		/// ignored rather than throwing.
		/// </summary>
		private void updateListOfUnicodesForGlpyh(int glyphIndex, int unicodeCode)
		{
			if (glyphIndex >= 0 && glyphIndex < m_metricsHorizontal.Length)
			{
				m_metricsHorizontal[glyphIndex].addUnicode(unicodeCode);
			}
		}

		/// <summary>
		/// For each single-byte code listed against this Unicode value, copies the glyph's width
		/// into m_ansiWidths, so initialiseAnsiWidths must have run whenever the map has entries.
		/// Glyph 0 is excluded, so those codes keep the default width set by initialiseAnsiWidths.
		/// </summary>
		private void Format4_UpdateAnsiCodesForUnicodeValue(ExtendedMap<int, ExtendedList<int>> XansiCodesForUnicodeValue, int glyphIndex, int unicodeCode)
		{
			if (XansiCodesForUnicodeValue.ContainsKey(unicodeCode))
			{
				IEnumerator enumerator = XansiCodesForUnicodeValue[unicodeCode].GetEnumerator();
				while (enumerator.MoveNext())
				{
					int index = IntHelper.intFromObject(enumerator.Current);
					if (glyphIndex > 0 && glyphIndex < m_metricsHorizontal.Length)
					{
						m_ansiWidths[index] = m_metricsHorizontal[glyphIndex].getWidth();
					}
				}
			}
		}

		/// <summary>
		/// When OS/2 is absent, returns a table with only embeddable set, and its other fields keep
		/// their defaults. Otherwise it reads the weight class, subscript and superscript offsets,
		/// strikeout metrics and selection flags. The fields between them are read into locals only
		/// to move the cursor forward.
		/// </summary>
		public OS2Table ReadOS2Table()
		{
			m_os2Table = new OS2Table();
			if (!m_tableDirectory.tableExists("OS/2"))
			{
				m_os2Table.embeddable = true;
				return m_os2Table;
			}
			m_offset = m_tableDirectory.getOffsetForTable("OS/2");
			m_offset += 2;
			m_offset += 2;
			m_os2Table.usWeightClass = readUnsignedShort();
			m_offset += 2;
			int num = readShort();
			// embeddable is set to true whatever value the flag read just above holds.
			m_os2Table.embeddable = true;
			int num2 = readShort();
			int num3 = readShort();
			int num4 = readShort();
			m_os2Table.ySubscriptYOffset = readShort();
			int num5 = readShort();
			int num6 = readShort();
			int num7 = readShort();
			m_os2Table.ySuperscriptYOffset = readShort();
			m_os2Table.yStrikeoutSize = readShort();
			m_os2Table.yStrikeoutPosition = readShort();
			num = readShort();
			for (int i = 0; i < 10; i++)
			{
				int num8 = readByte();
			}
			long num9 = readUnsignedLong();
			long num10 = readUnsignedLong();
			long num11 = readUnsignedLong();
			long num12 = readUnsignedLong();
			int num13 = readByte();
			int num14 = readByte();
			int num15 = readByte();
			int num16 = readByte();
			m_os2Table.selection = readUnsignedShort();
			return m_os2Table;
		}

		public bool loadedOS2Table()
		{
			return m_os2Table != null;
		}

		public int getOS2YSuperscriptYOffset()
		{
			if (m_os2Table == null)
			{
				return 0;
			}
			return m_os2Table.ySuperscriptYOffset;
		}

		public int getOS2YSubscriptYOffset()
		{
			if (m_os2Table == null)
			{
				return 0;
			}
			return m_os2Table.ySubscriptYOffset;
		}

		public int getOS2YStrikeoutSize()
		{
			if (m_os2Table == null)
			{
				return 0;
			}
			return m_os2Table.yStrikeoutSize;
		}

		public int getOS2YStrikeoutPosition()
		{
			if (m_os2Table == null)
			{
				return 0;
			}
			return m_os2Table.yStrikeoutPosition;
		}

		/// <summary>
		/// Reads numberOfGlyphs + 1 loca entries. The first numberOfGlyphs entries become each
		/// glyph's data offset, and the last one becomes the end of the glyph data in a new
		/// LocaTable. Needs readHead for the entry format and readHmtx for the metrics array.
		/// </summary>
		public void readLoca()
		{
			int numberOfGlyphs = getNumberOfGlyphs();
			m_offset = m_tableDirectory.getOffsetForTable("loca");
			for (int i = 0; i < numberOfGlyphs + 1; i++)
			{
				int glyphOffset = 0;
				if (m_headTable.formatOfLocaTable == 1)
				{
					glyphOffset = (int)readUnsignedLong();
				}
				else
				{
					// Short entries store half the offset: a stored 256 means byte offset 512.
					glyphOffset = readUnsignedShort();
					glyphOffset *= 2;
				}
				if (i < numberOfGlyphs)
				{
					m_metricsHorizontal[i].setOffset(glyphOffset);
					continue;
				}
				m_locaTable = new LocaTable();
				m_locaTable.setEndOfTable(glyphOffset);
			}
		}

		/// <summary>
		/// One record from the name table's record list; offsetToThisString is relative to the
		/// table's string storage.
		/// </summary>
		internal struct NameRecord { public int platformID, encodingID, languageID, nameID, stringLength, offsetToThisString; }

		/// <summary>
		/// Language IDs whose records are handled in the last pass of ReadNameTable, after all
		/// other records.
		/// </summary>
		static HashSet<int> nonEnglishLCIDs = new HashSet<int>
{
    LCID_Chinese,      // Chinese
    LCID_Chinese_PRC,   // Chinese (PRC)
    LCID_Chinese_Hong_Kong,   // Chinese (Hong Kong)
    LCID_Chinese_Singapore,   // Chinese (Singapore)
    LCID_Chinese_Taiwan,   // Chinese (Taiwan)
    LCID_Japanese,   // Japanese
    LCID_Korean,   // Korean
};
		const int NAMEID_NAME = 1;
		const int NAMEID_STYLE = 2;
		const int NAMEID_FULLNAME = 4;
		const int LCID_Chinese = 4;
		const int LCID_Chinese_PRC = 2052;
		const int LCID_Chinese_Hong_Kong = 3076;
		const int LCID_Chinese_Singapore = 4100;
		const int LCID_Chinese_Taiwan = 1028;
		const int LCID_Japanese = 1041;
		const int LCID_Korean = 1042;

		const int LANGUAGE_ID_ENGLISH = 0;

		/// <summary>
		/// Reads the font name, style and full name in three passes. Pass one uses Windows records
		/// whose language is outside nonEnglishLCIDs. Pass two fills fields that are still empty
		/// from other platforms' records. Pass three handles the records in nonEnglishLCIDs. Each
		/// string sits at table start + storage offset + record offset, and the cursor jumps there,
		/// so all records are collected into lists before any string is read.
		/// </summary>
		public void ReadNameTable()
		{
			// names in languages like japanese or chinese are read after the english names
			m_nameTable = new NameTable();
			m_offset = m_tableDirectory.getOffsetForTable("name");
			int tableOffset = m_offset;
			m_offset += 2;
			int recordCount = readUnsignedShort();
			int stringStorageOffset = readUnsignedShort();
			List<NameRecord> otherRecords = new List<NameRecord>();
			List<NameRecord> nonEnglishRecords = new List<NameRecord>();
			for (int i = 0; i < recordCount; ++i)
			{
				NameRecord nameRecord;
				nameRecord.platformID = readUnsignedShort();
				nameRecord.encodingID = readUnsignedShort();
				nameRecord.languageID = readUnsignedShort();
				nameRecord.nameID = readUnsignedShort();
				nameRecord.stringLength = readUnsignedShort();
				nameRecord.offsetToThisString = readUnsignedShort();
				if (nonEnglishLCIDs.Contains(nameRecord.languageID))
				{
					nonEnglishRecords.Add(nameRecord);
				}
				else
				{
					otherRecords.Add(nameRecord);
				}
			}
			foreach (NameRecord nameRecord2 in otherRecords)
			{
				if (nameRecord2.platformID == Platforms.WINDOWS)
				{
					// A field is taken while it equals the empty string or when the record's
					// languageID is 1033, so a 1033 record replaces an earlier value while other
					// languages only fill a gap.
					if (nameRecord2.nameID == NAMEID_NAME && (m_nameTable.fontName == "" || nameRecord2.languageID == 1033))
					{
						m_offset = tableOffset + stringStorageOffset + nameRecord2.offsetToThisString;
						m_nameTable.fontName = readUnicodeString(nameRecord2.stringLength);
						continue;
					}
					if (nameRecord2.nameID == NAMEID_STYLE && (m_nameTable.style == "" || nameRecord2.languageID == 1033))
					{
						m_offset = tableOffset + stringStorageOffset + nameRecord2.offsetToThisString;
						m_nameTable.style = readUnicodeString(nameRecord2.stringLength);
						continue;
					}
					if (nameRecord2.nameID == NAMEID_FULLNAME && (m_nameTable.fullName == "" || nameRecord2.languageID == 1033))
					{
						m_offset = tableOffset + stringStorageOffset + nameRecord2.offsetToThisString;
						m_nameTable.fullName = readUnicodeString(nameRecord2.stringLength);
						continue;
					}
				}
			}
			foreach (NameRecord nameRecord3 in otherRecords)
			{
				// Windows records were already handled in the first pass.
				if (nameRecord3.platformID == Platforms.WINDOWS)
				{
					continue;
				}
				if (nameRecord3.nameID == NAMEID_NAME && m_nameTable.fontName == "")
				{
					m_offset = tableOffset + stringStorageOffset + nameRecord3.offsetToThisString;
					// Apple Unicode strings are read as two-byte characters; other platforms are
					// read byte by byte with readString.
					if (nameRecord3.platformID == Platforms.APPLE_UNICODE)
					{
						m_nameTable.fontName = readUnicodeString(nameRecord3.stringLength);
					}
					else
					{
						m_nameTable.fontName = readString(nameRecord3.stringLength);
					}
				}
				else if (nameRecord3.nameID == NAMEID_STYLE && m_nameTable.style == "")
				{
					m_offset = tableOffset + stringStorageOffset + nameRecord3.offsetToThisString;
					if (nameRecord3.platformID == Platforms.APPLE_UNICODE)
					{
						m_nameTable.style = readUnicodeString(nameRecord3.stringLength);
					}
					else
					{
						m_nameTable.style = readString(nameRecord3.stringLength);
					}
				}
				else if (nameRecord3.nameID == NAMEID_FULLNAME && m_nameTable.fullName == "")
				{
					m_offset = tableOffset + stringStorageOffset + nameRecord3.offsetToThisString;
					if (nameRecord3.platformID == Platforms.APPLE_UNICODE)
					{
						m_nameTable.fullName = readUnicodeString(nameRecord3.stringLength);
					}
					else
					{
						m_nameTable.fullName = readString(nameRecord3.stringLength);
					}
				}
			}
			foreach (NameRecord nameRecord4 in nonEnglishRecords)
			{
				// Every font-name record here is read: the first fills fontName only if earlier
				// passes left it empty, and the rest go to additionalFontNames.
				if (nameRecord4.nameID == NAMEID_NAME)
				{
					m_offset = tableOffset + stringStorageOffset + nameRecord4.offsetToThisString;
					string text;
					// Windows strings are read as two-byte characters here, alongside Apple
					// Unicode ones.
					if (nameRecord4.platformID == Platforms.APPLE_UNICODE || nameRecord4.platformID == Platforms.WINDOWS)
					{
						text = readUnicodeString(nameRecord4.stringLength);
					}
					else
					{
						text = readString(nameRecord4.stringLength);
					}
					if (m_nameTable.fontName == "")
					{
						m_nameTable.fontName = text;
					}
					else
					{
						m_nameTable.additionalFontNames.Add(text);
					}
				}
				else if (nameRecord4.nameID == NAMEID_STYLE && m_nameTable.style == "")
				{
					m_offset = tableOffset + stringStorageOffset + nameRecord4.offsetToThisString;
					if (nameRecord4.platformID == Platforms.APPLE_UNICODE || nameRecord4.platformID == Platforms.WINDOWS)
					{
						m_nameTable.style = readUnicodeString(nameRecord4.stringLength);
					}
					else
					{
						m_nameTable.style = readString(nameRecord4.stringLength);
					}
				}
				else if (nameRecord4.nameID == NAMEID_FULLNAME && m_nameTable.fullName == "")
				{
					m_offset = tableOffset + stringStorageOffset + nameRecord4.offsetToThisString;
					if (nameRecord4.platformID == Platforms.APPLE_UNICODE || nameRecord4.platformID == Platforms.WINDOWS)
					{
						m_nameTable.fullName = readUnicodeString(nameRecord4.stringLength);
					}
					else
					{
						m_nameTable.fullName = readString(nameRecord4.stringLength);
					}
				}
			}
		}

		/// <summary>
		/// Reads x-height, cap height and serif style when a PCLT table exists. Otherwise it
		/// returns m_pcltTable unchanged, which is null unless an earlier call set it. The fields
		/// in between are skipped by byte count: 10 bytes first, 4 between the two heights, and 34
		/// before serifStyle.
		/// </summary>
		public PCLTTable readPclt()
		{
			if (m_tableDirectory.tableExists("PCLT"))
			{
				m_pcltTable = new PCLTTable();
				m_offset = m_tableDirectory.getOffsetForTable("PCLT");
				m_offset += 4;
				m_offset += 4;
				m_offset += 2;
				m_pcltTable.xHeight = readUnsignedShort();
				m_offset += 2;
				m_offset += 2;
				m_pcltTable.capHeight = readUnsignedShort();
				m_offset += 2;
				m_offset += 16;
				m_offset += 8;
				m_offset += 6;
				m_offset++;
				m_offset++;
				m_pcltTable.serifStyle = readByte();
			}
			return m_pcltTable;
		}

		public PCLTTable getPCLT()
		{
			return m_pcltTable;
		}

		/// <summary>
		/// Reads the italic angle as 16.16 fixed point, the underline position and thickness, and
		/// the fixed-pitch value, then skips 16 bytes to reach the glyph name data.
		/// </summary>
		public void readPostTable()
		{
			m_postTable = new PostTable();
			m_offset = m_tableDirectory.getOffsetForTable("post");
			long version = readLong();
			m_postTable.italicAngle = readFixed1616();
			m_postTable.underlinePosition = readShort();
			m_postTable.underlineThickness = readShort();
			m_postTable.fixedPitch = readUnsignedLong();
			m_offset += 4;
			m_offset += 4;
			m_offset += 4;
			m_offset += 4;
			// Glyph name data is parsed only when version equals 131072.
			if (version != 65536L && version == 131072L)
			{
				int glyphCount = readUnsignedShort();
				int[] glyphNameIndex = new int[glyphCount];
				int customNameCount = 0;
				for (int i = 0; i < glyphCount; i++)
				{
					glyphNameIndex[i] = readUnsignedShort();
					// Indices 0 to 257 select standard Macintosh glyph names, and larger ones
					// select names stored after the index array, so the larger ones are counted to
					// know how many strings follow.
					if (glyphNameIndex[i] > 257)
					{
						customNameCount++;
					}
				}
				string[] customNames = new string[customNameCount];
				for (int j = 0; j < customNames.Length; j++)
				{
					// Each stored name is a length byte followed by that many characters.
					int nameLength = readUnsignedByte();
					customNames[j] = readString(nameLength);
				}
				for (int k = 0; k < glyphCount; k++)
				{
					int nameIndex = glyphNameIndex[k];
					if (nameIndex < 0 || nameIndex > 257 || k >= m_metricsHorizontal.Length)
					{
						if (nameIndex <= 32767 && k < m_metricsHorizontal.Length)
						{
							nameIndex -= 258;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the kern table's subtables. Only subtables whose getFormat() returns 0 have their
		/// pairs read; the others keep just their three header fields. Pairs are stored flat in
		/// data, three ints per pair (left glyph, right glyph and signed kerning value), so pair j
		/// starts at j * 3 and pair 2 at data[6].
		/// </summary>
		public void readKerningTable()
		{
			m_kerningTable = new KerningTable();
			m_offset = m_tableDirectory.getOffsetForTable("kern");
			m_offset += 2;
			m_kerningTable.nTables = readUnsignedShort();
			m_kerningTable.subTables = new KerningSubTable[m_kerningTable.nTables];
			for (int i = 0; i < m_kerningTable.subTables.Length; i++)
			{
				m_kerningTable.subTables[i] = new KerningSubTable();
				m_kerningTable.subTables[i].version = readUnsignedShort();
				m_kerningTable.subTables[i].length = readUnsignedShort();
				m_kerningTable.subTables[i].coverage = readUnsignedShort();
				KerningSubTable kerningSubTable = m_kerningTable.subTables[i];
				if (kerningSubTable.getFormat() != 0)
				{
					continue;
				}
				kerningSubTable.nPairs = readUnsignedShort();
				// Skips the three 2-byte search fields that follow nPairs.
				m_offset += 2;
				m_offset += 2;
				m_offset += 2;
				kerningSubTable.allocateSpaceForPairs(kerningSubTable.nPairs);
				for (int j = 0; j < kerningSubTable.nPairs; j++)
				{
					int pairStart = j * 3;
					kerningSubTable.data[pairStart] = readUnsignedShort();
					kerningSubTable.data[pairStart + 1] = readUnsignedShort();
					kerningSubTable.data[pairStart + 2] = readFWord();
				}
			}
		}

		/// <summary>
		/// A signed 16-bit value in font units.
		/// </summary>
		private int readFWord()
		{
			return readShort();
		}

		public TableDirectoryEntry getTableDirectoryEntry(string name)
		{
			return m_tableDirectory.getEntry(name);
		}

		public void moveToHeadStart()
		{
			m_offset = calculateHeadStart();
		}

		/// <summary>
		/// The offset table header is 12 bytes and each directory entry is 16, so with 10 tables
		/// the first table data starts at 12 + 160 = 172.
		/// </summary>
		public int calculateHeadStart()
		{
			return 12 + m_tableDirectory.getNumTables() * 16;
		}

		/// <summary>
		/// Copies len bytes from the other instance's buffer at sourceOffset into this buffer at
		/// the cursor, then advances the cursor, so consecutive calls lay the ranges end to end.
		/// The buffer must already be large enough, for example from setCapacity.
		/// </summary>
		public void appendFrom(TTFileInMemory source_, int sourceOffset, int len)
		{
			Array.Copy(source_._data, sourceOffset, _data, m_offset, len);
			m_offset += len;
		}

		public int getTableCount()
		{
			return m_tableDirectory.getTableCount();
		}

		public void calculateTableChecksums()
		{
			m_tableDirectory.calculateTableChecksums(this);
		}

		/// <summary>
		/// Sums the bytes from start as big-endian 32-bit words and keeps the total within 32 bits.
		/// The loop steps by 4 while i &lt; len, so a len of 6 adds two words, the second built
		/// from bytes start+4 to start+7. It stops early when fewer than 4 bytes remain in the
		/// buffer.
		/// </summary>
		public long calculateChecksum(int start, int len)
		{
			
			long checksum = 0L;
			for (int i = 0; i < len && start + i + 3 < _data.Length; i += 4)
			{
				long word = (long)_data[start + i] << 24;
				word += _data[start + i + 1] << 16;
				word += _data[start + i + 2] << 8;
				word += _data[start + i + 3];
				checksum += word;
				// Each word is below 2^32, and so was the total before the addition, so one
				// subtraction brings the total back into range.
				if (checksum > 4294967295L)
				{
					checksum -= 4294967296L;
				}
			}
			return checksum;
		}

		public void writeHeaders()
		{
			m_tableDirectory.write(this);
		}

		/// <summary>
		/// m_locaTable exists only after readLoca has run.
		/// </summary>
		public int getLocaTable_EndOfTable()
		{
			return m_locaTable.getEndOfTable();
		}

		/// <summary>
		/// Returns null when no name table was read or when StringHelper.empty reports its font
		/// name as empty.
		/// </summary>
		public string getFontName()
		{
			if (m_nameTable == null)
			{
				return null;
			}
			if (!StringHelper.empty(m_nameTable.fontName))
			{
				return m_nameTable.fontName;
			}
			return null;
		}

		public KerningTable getKerningTable()
		{
			return m_kerningTable;
		}

		public PostTable getPostTable()
		{
			return m_postTable;
		}

		/// <summary>
		/// Parses a format 4 subtable whose format field the caller has already read. Each code's
		/// glyph goes into the forward and reverse maps, the glyph's Unicode list, the ANSI widths
		/// and m_widthsForCharacterCode. A new ControlData is created, so first and last character
		/// reflect only this subtable.
		/// </summary>
		private void readFormat4CMAP(ExtendedMap<int, int> unicodeCodeToGlyphIndex, ExtendedMap<int, int> glyphIndexToUnicode, ExtendedMap<int, ExtendedList<int>> ansiCodesForUnicodeValue, int encodingID)
		{
			
			m_controlData = new ControlData();
			int length = readUnsignedShort();
			// Skips the language field.
			m_offset += 2;
			int segCountX2 = readUnsignedShort();
			// The three search fields are not needed because every segment is walked in full.
			readUnsignedShort();
			readUnsignedShort();
			readUnsignedShort();
			int segCount = segCountX2 / 2;
			// The glyph ID array fills the rest of the subtable after 16 fixed bytes and four
			// arrays of segCount shorts: length 56 with 4 segments leaves (56 - 48) / 2 = 4
			// entries.
			int glyphIdArrayLength = (length - (16 + 8 * segCount)) / 2;
			int[] endCode = new int[segCount];
			int[] startCode = new int[segCount];
			int[] idDelta = new int[segCount];
			int[] idRangeOffset = new int[segCount];
			int[] glyphIdArray = new int[glyphIdArrayLength];
			for (int i = 0; i < segCount; i++)
			{
				endCode[i] = readUnsignedShort();
			}
			// Skips the reserved pad between the end code and start code arrays.
			m_offset += 2;
			for (int j = 0; j < segCount; j++)
			{
				startCode[j] = readUnsignedShort();
			}
			for (int k = 0; k < segCount; k++)
			{
				idDelta[k] = readUnsignedShort();
			}
			// Address of the idRangeOffset array, needed because each idRangeOffset value is
			// relative to the address of its own entry.
			int idRangeOffsetStart = m_offset;
			for (int l = 0; l < segCount; l++)
			{
				idRangeOffset[l] = readUnsignedShort();
			}
			for (int m = 0; m < glyphIdArrayLength; m++)
			{
				glyphIdArray[m] = readUnsignedShort();
			}
			for (int n = 0; n < segCount; n++)
			{
				for (int charCode = startCode[n]; charCode <= endCode[n]; charCode++)
				{
					// Code 65535 closes the last segment in this format and maps no character, so
					// it is skipped.
					if (charCode == 65535)
					{
						continue;
					}
					if (charCode > m_controlData.lastChar)
					{
						m_controlData.lastChar = charCode;
					}
					if (m_controlData.firstChar == -1 || charCode < m_controlData.firstChar)
					{
						m_controlData.firstChar = charCode;
					}
					int glyphIndex;
					// A non-zero idRangeOffset points into the glyph ID array. With
					// idRangeOffsetStart 100, segment 1, idRangeOffset 6, start code 65 and
					// character 67, the entry is read at 100 + 2 + 6 + 4 = 112. Moving the cursor
					// here does no harm because all arrays were read above.
					if (idRangeOffset[n] != 0)
					{
						int segmentStartCode = startCode[n];
						int codeOffset = charCode - segmentStartCode;
						int idRangeOffsetAddress = idRangeOffsetStart + 2 * n;
						int glyphIdAddress = idRangeOffset[n] + codeOffset * 2 + idRangeOffsetAddress;
						m_offset = glyphIdAddress;
						int glyphId = readUnsignedShort();
						// A zero entry means no glyph and stays 0; otherwise idDelta is added
						// modulo 65536.
						if (glyphId == 0)
						{
							glyphIndex = 0;
						}
						else
						{
							glyphIndex = (glyphId + idDelta[n]) % 65536;
						}
					}
					else
					{
						// Without a range offset, the glyph is the code plus idDelta wrapped to 16
						// bits: code 65 with idDelta 65507 gives 65572 & 0xFFFF = 36.
						glyphIndex = (charCode + idDelta[n]) & 0xFFFF;
					}
					// For symbol subtables the forward map is keyed by the code minus 61440, so
					// 61505 becomes 65, while codes below 61440 keep their own value. The reverse
					// map and the widths still use the unshifted code.
					if (encodingID == EncodingIDS.SYMBOL)
					{
						int symbolCode = charCode - 61440;
						if (symbolCode < 0)
						{
							symbolCode = charCode;
						}
						unicodeCodeToGlyphIndex[symbolCode] = glyphIndex;
					}
					else
					{
						unicodeCodeToGlyphIndex[charCode] = glyphIndex;
					}
					glyphIndexToUnicode[glyphIndex] = charCode;
					updateListOfUnicodesForGlpyh(glyphIndex, charCode);
					Format4_UpdateAnsiCodesForUnicodeValue(ansiCodesForUnicodeValue, glyphIndex, charCode);
					if (glyphIndex >= 0 && glyphIndex < m_metricsHorizontal.Length)
					{
						m_widthsForCharacterCode[charCode] = m_metricsHorizontal[glyphIndex].getWidth();
					}
				}
			}
		}

		private void readFormat0(ExtendedMap<object, object> unicodeCodeToGlyphNumber, ExtendedMap<object, object> glyphIndexToUnicode)
		{
			readUnsignedShort();
			readUnsignedShort();
		}

		/// <summary>
		/// Reads the encoding records and then parses only Windows-platform subtables: Unicode or
		/// symbol encodings in format 4, and UCS-4 encodings in format 4 or 12. All parsed
		/// subtables write into the same maps, so a later subtable overwrites codes set by an
		/// earlier one. readHmtx must run first, because the subtable readers index the metrics
		/// array.
		/// </summary>
		public CMap ReadCmap(ExtendedMap<int, int> unicodeCodeToGlyphNumber, ExtendedMap<int, int> glyphIndexToUnicode, ExtendedMap<int, ExtendedList<int>> ansiCodesForUnicodeValue, string FileName)
		{
			CMap cMap = new CMap();
			m_offset = m_tableDirectory.getOffsetForTable("cmap");
			cMap.offset = m_offset;
			m_offset += 2;
			cMap.nTables = readUnsignedShort();
			cMap.encodings = new CMapEncoding[cMap.nTables];
			for (int i = 0; i < cMap.nTables; i++)
			{
				cMap.encodings[i] = new CMapEncoding();
				cMap.encodings[i].platformID = readUnsignedShort();
				cMap.encodings[i].encodingID = readUnsignedShort();
				cMap.encodings[i].relativeOffset = (int)readUnsignedLong();
				// Subtable offsets are relative to the start of the cmap table.
				cMap.encodings[i].absoluteOffset = cMap.encodings[i].relativeOffset + cMap.offset;
			}
			for (int j = 0; j < cMap.nTables; j++)
			{
				CMapEncoding cMapEncoding = cMap.encodings[j];
				if (cMapEncoding.platformID != Platforms.WINDOWS)
				{
					continue;
				}
				if (cMapEncoding.encodingID == EncodingIDS.UNICODE || cMapEncoding.encodingID == EncodingIDS.SYMBOL)
				{
					if (cMapEncoding.encodingID == EncodingIDS.SYMBOL)
					{
						m_isSymbolFont = true;
					}
					else
					{
						m_isSymbolFont = false;
					}
					// Reads the format field here, which leaves the cursor where readFormat4CMAP
					// expects it.
					m_offset = cMapEncoding.absoluteOffset;
					if (readUnsignedShort() == CMapEncoding.FORMAT4)
					{
						readFormat4CMAP(unicodeCodeToGlyphNumber, glyphIndexToUnicode, ansiCodesForUnicodeValue, cMapEncoding.encodingID);
					}
				}
				else if (cMapEncoding.encodingID == EncodingIDS.UNICODE_UCS_4)
				{
					m_offset = cMapEncoding.absoluteOffset;
					int format = readUnsignedShort();
					if (format == CMapEncoding.FORMAT4)
					{
						readFormat4CMAP(unicodeCodeToGlyphNumber, glyphIndexToUnicode, ansiCodesForUnicodeValue, cMapEncoding.encodingID);
					}
					else if (format == CMapEncoding.FORMAT12)
					{
						readFormat12CMAP(unicodeCodeToGlyphNumber, glyphIndexToUnicode, ansiCodesForUnicodeValue, cMapEncoding.encodingID);
					}
				}
			}
			return cMap;
		}

		public int getStrikeoutThickness()
		{
			return convertToPDFUnits(getOS2YStrikeoutSize());
		}

		public int getStrikeoutOffset()
		{
			return convertToPDFUnits(getOS2YStrikeoutPosition());
		}

		/// <summary>
		/// Without a post table, the fixed values -105 and 73 are returned as they are, with no
		/// unit conversion.
		/// </summary>
		public int getUnderlineOffset()
		{
			if (m_postTable == null)
			{
				return -105;
			}
			return convertToPDFUnits(m_postTable.underlinePosition);
		}

		public int getUnderlineThickness()
		{
			if (m_postTable == null)
			{
				return 73;
			}
			return convertToPDFUnits(m_postTable.underlineThickness);
		}

		public int getSuperscriptOffset()
		{
			return convertToPDFUnits(getOS2YSuperscriptYOffset());
		}

		public int getSubscriptOffset()
		{
			return convertToPDFUnits(getOS2YSubscriptYOffset());
		}

		public int getOverlineOffset()
		{
			return 73;
		}

		/// <summary>
		/// Returns 0 until a cmap subtable has been read.
		/// </summary>
		public int getLastChar()
		{
			if (m_controlData != null)
			{
				return m_controlData.lastChar;
			}
			return 0;
		}

		public int getFirstChar()
		{
			if (m_controlData != null)
			{
				return m_controlData.firstChar;
			}
			return 0;
		}

		public int[] getAnsiWidths()
		{
			return m_ansiWidths;
		}

		/// <summary>
		/// Sets all 256 ANSI widths to glyph 0's width, so codes the cmap never maps keep a
		/// fallback. Run after readHmtx and before ReadCmap.
		/// </summary>
		public void initialiseAnsiWidths()
		{
			m_ansiWidths = new int[256];
			int widthOfNoDefCharacter = getWidthOfNoDefCharacter();
			for (int i = 0; i < m_ansiWidths.Length; i++)
			{
				m_ansiWidths[i] = widthOfNoDefCharacter;
			}
		}

		public ExtendedMap<int, int> getWidthsByCharacterCode()
		{
			return m_widthsForCharacterCode;
		}

		/// <summary>
		/// Parses a format 12 subtable of sequential groups, each mapping a run of codes to
		/// consecutive glyphs. Unlike format 4, it keeps any existing ControlData, so first and
		/// last character span both subtables, and it does not update the ANSI widths.
		/// </summary>
		private void readFormat12CMAP(ExtendedMap<int, int> unicodeCodeToGlyphIndex, ExtendedMap<int, int> glyphIndexToUnicode, ExtendedMap<int, ExtendedList<int>> ansiCodesForUnicodeValue, int encodingID)
		{
			if (m_controlData == null)
			{
				m_controlData = new ControlData();
			}
			// The caller read the format as 2 bytes; this skips the remaining 2 reserved bytes,
			// then the 4-byte length and the 4-byte language.
			readUnsignedShort();
			readUnsignedLong();
			readUnsignedLong();
			long numGroups = readUnsignedLong();
			for (long group = 0L; group < numGroups; group++)
			{
				long startCharCode = readUnsignedLong();
				long endCharCode = readUnsignedLong();
				long startGlyphId = readUnsignedLong();
				for (long charCode = startCharCode; charCode <= endCharCode; charCode++)
				{
					if (charCode > m_controlData.lastChar)
					{
						m_controlData.lastChar = (int)charCode;
					}
					if (m_controlData.firstChar == -1 || charCode < m_controlData.firstChar)
					{
						m_controlData.firstChar = (int)charCode;
					}
					// Glyphs rise with the code inside a group: start code 0x1F600, end code
					// 0x1F602 and start glyph 500 give glyph 501 for 0x1F601.
					long glyphIndex = startGlyphId + (charCode - startCharCode);
					unicodeCodeToGlyphIndex[(int)charCode] = (int)glyphIndex;
					glyphIndexToUnicode[(int)glyphIndex] = (int)charCode;
					updateListOfUnicodesForGlpyh((int)glyphIndex, (int)charCode);
					if (glyphIndex >= 0 && glyphIndex < m_metricsHorizontal.Length)
					{
						m_widthsForCharacterCode[(int)charCode] = m_metricsHorizontal[(int)glyphIndex].getWidth();
					}
				}
			}
		}

		/// <summary>
		/// Reads the collection header from the start of the buffer, skipping the 4-byte tag and
		/// the 4-byte version, then reads the font count and one 4-byte offset per font.
		/// </summary>
		public void readTTCCollectionTable()
		{
			m_offset = 0;
			m_offset += 4;
			m_offset += 4;
			m_numFontsInCollection = readUnsignedLong();
			m_collectionOffsets = new long[(int)m_numFontsInCollection];
			for (int i = 0; i < m_numFontsInCollection; i++)
			{
				m_collectionOffsets[i] = readUnsignedLong();
			}
		}

		internal long GetCollectionSize()
		{
			return m_numFontsInCollection;
		}

		/// <summary>
		/// ttc_collection_index is 1-based: index 1 returns the first offset, and 0 or any value
		/// above the count throws.
		/// </summary>
		public long getCollectionOffset(int ttc_collection_index)
		{
			if (ttc_collection_index < 1 || ttc_collection_index > m_collectionOffsets.Length)
			{
				throw new IbexException("invalid ttc_collection_index reading TTC file");
			}
			return m_collectionOffsets[ttc_collection_index - 1];
		}

		public bool getWindowsIsBold()
		{
			if (m_headTable == null)
			{
				return false;
			}
			return m_headTable.getWindowsIsBold();
		}

		public bool getWindowsIsItalic()
		{
			if (m_headTable == null)
			{
				return false;
			}
			return m_headTable.getWindowsIsItalic();
		}

		public bool getIsSymbolFont()
		{
			return m_isSymbolFont;
		}

		/// <summary>
		/// Reads a base array at an absolute offset: BaseCount records, each holding ClassCount
		/// anchor offsets stored base by base, so 2 bases and 3 classes read 6 offsets in order.
		/// All offsets are read before any anchor because readAnchorTable moves the cursor. Anchor
		/// offsets are relative to the start of the base array.
		/// </summary>
		private BaseArray readBaseArray(int offset, int ClassCount)
		{
			m_offset = offset;
			BaseArray baseArray = new BaseArray();
			baseArray.BaseCount = readUnsignedShort();
			baseArray.BaseRecords = new BaseRecord[baseArray.BaseCount];
			for (int i = 0; i < baseArray.BaseCount; i++)
			{
				baseArray.BaseRecords[i] = new BaseRecord();
				baseArray.BaseRecords[i].AnchorTables = new AnchorTable[ClassCount];
				baseArray.BaseRecords[i].AnchorTableOffsets = new int[ClassCount];
				for (int j = 0; j < ClassCount; j++)
				{
					baseArray.BaseRecords[i].AnchorTableOffsets[j] = readOffset();
				}
			}
			for (int k = 0; k < baseArray.BaseCount; k++)
			{
				for (int l = 0; l < ClassCount; l++)
				{
					baseArray.BaseRecords[k].AnchorTables[l] = readAnchorTable(offset + baseArray.BaseRecords[k].AnchorTableOffsets[l]);
				}
			}
			return baseArray;
		}

		/// <summary>
		/// Formats 1 to 3 all begin with x and y coordinates, and only those two are read; any
		/// other format is logged and keeps default coordinates.
		/// </summary>
		private AnchorTable readAnchorTable(int offset)
		{
			m_offset = offset;
			AnchorTable anchorTable = new AnchorTable();
			anchorTable.AnchorFormat = readUnsignedShort();
			if (anchorTable.AnchorFormat == 1)
			{
				anchorTable.XCoordinate = readShort();
				anchorTable.YCoordinate = readShort();
			}
			else if (anchorTable.AnchorFormat == 2)
			{
				anchorTable.XCoordinate = readShort();
				anchorTable.YCoordinate = readShort();
			}
			else if (anchorTable.AnchorFormat == 3)
			{
				anchorTable.XCoordinate = readShort();
				anchorTable.YCoordinate = readShort();
			}
			else
			{
				Logger.getLogger().info("font reader did not handle mark array anchor format " + anchorTable.AnchorFormat);
			}
			return anchorTable;
		}

		/// <summary>
		/// Reads MarkCount pairs of mark class and anchor offset, then each anchor, whose offset is
		/// relative to the start of the mark array. The loops are separate because reading an
		/// anchor moves the cursor.
		/// </summary>
		private MarkArray readMarkArray(int offset)
		{
			m_offset = offset;
			MarkArray markArray = new MarkArray();
			markArray.MarkCount = readUnsignedShort();
			markArray.AnchorTableOffset = new int[markArray.MarkCount];
			markArray.Classs = new int[markArray.MarkCount];
			markArray.AnchorTables = new AnchorTable[markArray.MarkCount];
			for (int i = 0; i < markArray.MarkCount; i++)
			{
				markArray.Classs[i] = readUnsignedShort();
				markArray.AnchorTableOffset[i] = readOffset();
			}
			for (int j = 0; j < markArray.MarkCount; j++)
			{
				markArray.AnchorTables[j] = readAnchorTable(offset + markArray.AnchorTableOffset[j]);
			}
			return markArray;
		}

		/// <summary>
		/// Returns a format 1 glyph list or a format 2 set of glyph ranges; any other format is
		/// logged and gives null.
		/// </summary>
		private CoverageTable readCoverageTable(int offset)
		{
			m_offset = offset;
			int coverageFormat = readUnsignedShort();
			if (coverageFormat == 1)
			{
				CoverageTableFormat1 coverageTableFormat = new CoverageTableFormat1();
				coverageTableFormat.GlyphCount = readUnsignedShort();
				coverageTableFormat.GlyphArray = new int[coverageTableFormat.GlyphCount];
				for (int i = 0; i < coverageTableFormat.GlyphCount; i++)
				{
					coverageTableFormat.GlyphArray[i] = readUnsignedShort();
				}
				return coverageTableFormat;
			}
			if (coverageFormat == 2)
			{
				CoverageTableFormat2 coverageTableFormat2 = new CoverageTableFormat2();
				coverageTableFormat2.RangeCount = readUnsignedShort();
				coverageTableFormat2.RangeRecords = new RangeRecord[coverageTableFormat2.RangeCount];
				for (int j = 0; j < coverageTableFormat2.RangeCount; j++)
				{
					coverageTableFormat2.RangeRecords[j] = new RangeRecord();
					coverageTableFormat2.RangeRecords[j].StartGlyphID = readUnsignedShort();
					coverageTableFormat2.RangeRecords[j].EndGlyphID = readUnsignedShort();
					coverageTableFormat2.RangeRecords[j].StartCoverageIndex = readUnsignedShort();
				}
				return coverageTableFormat2;
			}
			Logger.getLogger().info("found unexpected CoverageTableFormat " + coverageFormat);
			return null;
		}

		/// <summary>
		/// Reads each mark-to-base subtable at offset plus its relative offset. The coverage, mark
		/// array and base array offsets are relative to the subtable start, and each helper sets
		/// the cursor itself. Every glyph named by the mark coverage is recorded in
		/// m_GPOSTable.mark_ids keyed by glyph ID, and the lookup is appended to
		/// m_GPOSTable.lookups. A null coverage from an unknown format adds no mark IDs.
		/// </summary>
		private void readGPOSLookupTable(int offset, int subtable_count, int[] subtable_offsets)
		{
			for (int i = 0; i < subtable_count; i++)
			{
				int subtableOffset = offset + subtable_offsets[i];
				m_offset = subtableOffset;
				Lookup lookup = new Lookup();
				lookup.PosFormat = readUnsignedShort();
				lookup.MarkCoverage = readOffset();
				lookup.BaseCoverage = readOffset();
				lookup.ClassCount = readUnsignedShort();
				lookup.MarkArrayOffset = readOffset();
				lookup.BaseArrayOffset = readOffset();
				lookup.MarkGlyphsCoverageTable = readCoverageTable(subtableOffset + lookup.MarkCoverage);
				lookup.BaseGlyphsCoverageTable = readCoverageTable(subtableOffset + lookup.BaseCoverage);
				lookup.MarkGlyphsArray = readMarkArray(subtableOffset + lookup.MarkArrayOffset);
				lookup.BaseGlyphsArray = readBaseArray(subtableOffset + lookup.BaseArrayOffset, lookup.ClassCount);
				
				if (lookup.MarkGlyphsCoverageTable is CoverageTableFormat1)
				{
					CoverageTableFormat1 coverageTableFormat = (CoverageTableFormat1)lookup.MarkGlyphsCoverageTable;
					for (int j = 0; j < coverageTableFormat.GlyphCount; j++)
					{
						int glyphId = coverageTableFormat.GlyphArray[j];
						m_GPOSTable.mark_ids[glyphId] = glyphId;
					}
				}
				else if (lookup.MarkGlyphsCoverageTable is CoverageTableFormat2)
				{
					CoverageTableFormat2 coverageTableFormat2 = (CoverageTableFormat2)lookup.MarkGlyphsCoverageTable;
					for (int k = 0; k < coverageTableFormat2.RangeCount; k++)
					{
						RangeRecord rangeRecord = coverageTableFormat2.RangeRecords[k];
						// Ranges are inclusive: StartGlyphID 10 and EndGlyphID 12 mark glyphs 10,
						// 11 and 12.
						for (int l = rangeRecord.StartGlyphID; l <= rangeRecord.EndGlyphID; l++)
						{
							m_GPOSTable.mark_ids[l] = l;
						}
					}
				}
				m_GPOSTable.lookups.push_back(lookup);
			}
		}

		/// <summary>
		/// Reads the lookup list at an absolute offset; lookup offsets are relative to the list,
		/// and subtable offsets are relative to their lookup. Mark-to-base lookups are read
		/// directly, extension lookups are followed to the subtable they point to, and every other
		/// type is skipped.
		/// </summary>
		private void readGPOSLookupListTable(int offset)
		{
			m_offset = offset;
			int lookupCount = readUnsignedShort();
			int[] lookupOffsets = new int[lookupCount];
			for (int i = 0; i < lookupCount; i++)
			{
				lookupOffsets[i] = readOffset();
			}
			int[] lookupTypes = new int[lookupCount];
			int[] lookupFlags = new int[lookupCount];
			int[] subTableCounts = new int[lookupCount];
			for (int j = 0; j < lookupCount; j++)
			{
				int lookupOffset = offset + lookupOffsets[j];
				m_offset = lookupOffset;
				lookupTypes[j] = readUnsignedShort();
				lookupFlags[j] = readUnsignedShort();
				subTableCounts[j] = readUnsignedShort();
				int[] subtableOffsets = new int[subTableCounts[j]];
				for (int k = 0; k < subTableCounts[j]; k++)
				{
					subtableOffsets[k] = readOffset();
				}
				if (lookupTypes[j] == (int)LookupType.MarkToBase)
				{
					// Saves the cursor around the subtable reads, which move it.
					int savedOffset = m_offset;
					readGPOSLookupTable(lookupOffset, subTableCounts[j], subtableOffsets);
					m_offset = savedOffset;
					continue;
				}
				if (lookupTypes[j] != (int)LookupType.ExtensionPositioning)
				{
					continue;
				}
				// Each extension subtable gives the lookup type it wraps and a 32-bit offset
				// relative to itself; a format other than 1 is logged and ends the loop over this
				// lookup's subtables.
				for (int k = 0; k < subTableCounts[j]; k++)
				{
					int extensionSubtableOffset = lookupOffset + subtableOffsets[k];
					m_offset = extensionSubtableOffset;
					if (readUnsignedShort() != 1)
					{
						Logger.getLogger().info("error reading lookup table 9 from font");
						break;
					}
					int extensionLookupType = readUnsignedShort();
					long extensionOffset = readLong();
					if (extensionLookupType == (int)LookupType.MarkToBase)
					{
						int[] intArray = new int[1];
						// Passing the target address as the base, with a single zero offset, makes
						// readGPOSLookupTable read exactly one subtable at that address.
						readGPOSLookupTable((int)(extensionSubtableOffset + extensionOffset), 1, intArray);
					}
					m_offset = extensionSubtableOffset;
				}
			}
		}

		/// <summary>
		/// Reads the GPOS header and its lookup list when the table exists. If getOffsetForTable
		/// throws NoSuchTableException, the method returns and m_GPOSTable keeps its previous
		/// value. The lookup list offset is relative to the GPOS start, and headers with version
		/// 1.1 carry an extra 4-byte feature variations offset.
		/// </summary>
		public void readGPOSTable()
		{
			int offsetForTable;
			try
			{
				offsetForTable = m_tableDirectory.getOffsetForTable("GPOS");
				m_offset = offsetForTable;
			}
			catch (NoSuchTableException)
			{
				return;
			}
			m_GPOSTable = new GPOSTable();
			m_GPOSTable.MajorVersion = readShort();
			m_GPOSTable.MinorVersion = readShort();
			m_GPOSTable.ScriptList = readUnsignedShort();
			m_GPOSTable.FeatureList = readUnsignedShort();
			m_GPOSTable.LookupList = readUnsignedShort();
			if (m_GPOSTable.MajorVersion == 1 && m_GPOSTable.MinorVersion == 1)
			{
				m_GPOSTable.FeatureVariations = readUnsignedLong();
			}
			readGPOSLookupListTable(offsetForTable + m_GPOSTable.LookupList);
		}
	}
}
