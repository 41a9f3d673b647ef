using System.Numerics;
using ibex4.constants;
using ibex4.fonts;
using ibex4.fonts.truetype.tables;
using ibex4.utils.helpers;
using ibex4.collections;

namespace ibex4.destinations.pdf.fonts
{
	/// <summary>
	/// Writes a TrueType file holding only the glyphs in Mappings, renumbered by their new index,
	/// with composite components added and references rewritten.
	/// </summary>
	internal class Subsetter
	{
		protected TTFileInMemory source_;
		protected TTFileInMemory dest_;
		protected Mappings mappings_;
		protected int[] locations_;
		
		TableDirectoryEntry head;
		TableDirectoryEntry hhea;
		TableDirectoryEntry loca;
		TableDirectoryEntry maxp;
		TableDirectoryEntry cvt;
		TableDirectoryEntry prep;
		TableDirectoryEntry glyf;
		TableDirectoryEntry hmtx;
		TableDirectoryEntry fpgm;
		
		protected int offsetOfChecksumAdjustment_;
		protected int contentLength_;

		protected void putHeadTable(TableDirectoryEntry entry)
		{
			entry.setOffsetOfTable( dest_.getOffset() );
			// checkSumAdjustment is at byte 8 of the head table, and it is patched once the whole
			// file has been written.
			offsetOfChecksumAdjustment_ = dest_.getOffset() + 8;
			TableDirectoryEntry sourceEntry = source_.getTable("head");
			if (sourceEntry != null) 
			{
				entry.setLength( sourceEntry.getLength() );
				dest_.appendFrom(source_, sourceEntry.getOffsetOfTable(), entry.getLength() );
				// Force IndexToLocFormat to 1, so the loca table uses 32 bit offsets.
				dest_.putByte( entry.getOffsetOfTable() + 50, 0 );
				dest_.putByte( entry.getOffsetOfTable() + 51, 1);
				// The copied checkSumAdjustment is cleared, as the checksums below require.
				dest_.putULong( offsetOfChecksumAdjustment_, 0 );
			}
			entry.setLength( dest_.getOffset() - entry.getOffsetOfTable() );
		}

		protected void putHorizontalHeaderTable(TableDirectoryEntry entry)
		{
			dest_.pad4();
			entry.setOffsetOfTable( dest_.getOffset() );
			TableDirectoryEntry sourceEntry = source_.getTable("hhea");
			if (sourceEntry != null) 
			{
				entry.setLength( sourceEntry.getLength() );
				dest_.appendFrom(source_, sourceEntry.getOffsetOfTable(), entry.getLength() );
				// update NumberOfHMetrics field
				dest_.putUShort( dest_.getOffset() - 2, mappings_.size() );
			}
			entry.setLength( dest_.getOffset() - entry.getOffsetOfTable() );
		}

		protected void putMaxpTable(TableDirectoryEntry entry)
		{
			dest_.pad4();
			entry.setOffsetOfTable( dest_.getOffset() );
			TableDirectoryEntry sourceEntry = source_.getTable("maxp");
			if (sourceEntry != null) 
			{
				entry.setLength( sourceEntry.getLength() );
				dest_.appendFrom(source_, sourceEntry.getOffsetOfTable(), entry.getLength() );
				// update numGlyphs - the number of glyphs in the new font
				dest_.putUShort( entry.getOffsetOfTable() + 4, mappings_.size() );
			}
			entry.setLength( dest_.getOffset() - entry.getOffsetOfTable() );
		}

		protected void putLocaTable(TableDirectoryEntry entry)
		{
			dest_.pad4();
			entry.setOffsetOfTable( dest_.getOffset() );
			// locations_ is filled by putGlyfTable, so this must run after it.
			for (int i = 0; i < locations_.Length; i++) 
			{
				dest_.putULong( locations_[i] );
			}
			entry.setLength ( dest_.getOffset() - entry.getOffsetOfTable() );
		}

		protected void copyTable(TableDirectoryEntry entry, string name)
		{
			dest_.pad4();
			entry.setOffsetOfTable( dest_.getOffset() );
			TableDirectoryEntry sourceEntry = source_.getTable(name);
			if (sourceEntry != null) 
			{
				entry.setLength( sourceEntry.getLength() );
				dest_.appendFrom(source_, sourceEntry.getOffsetOfTable(), entry.getLength() );
			}
			entry.setLength( dest_.getOffset() - entry.getOffsetOfTable() );
		}

		protected void putHmtxTable(TableDirectoryEntry entry)
		{
			dest_.pad4();
			entry.setOffsetOfTable( dest_.getOffset() );
			// The metrics are stored in two arrays hMetrics and leftSideBearing. Often the font
			// vendor forget to clear leftSideBearing after monospaced glyph reference making it possible
			// to store the hmtx table only with full hMetrics. Therefore if there is no lefSideBearing records, we 
			// save only hMetrics. Obviously this waste some disk space and saves no time ;-)
			if (source_.getTable("hmtx") != null) 
			{
				System.Collections.IEnumerator i = mappings_.getNewIndexIterator();
				while(i.MoveNext()) 
				{
					// The value is the original glyph index even though the name says new; the
					// metrics are looked up by the source index.
					int newIndex = mappings_.getOldIndex( IntHelper.intFromObject(i.Current) );
                    int width = source_.getMetrics()[newIndex].getWidth();
					dest_.putUShort( width );
                    int lsb = source_.getMetrics()[newIndex].getLSB();
					dest_.putUShort( lsb );
				}
			}
			entry.setLength( dest_.getOffset() - entry.getOffsetOfTable() );
		}

		protected void putGlyfTable(TableDirectoryEntry entry)
		{
			dest_.pad4();
			entry.setOffsetOfTable( dest_.getOffset() );
			TableDirectoryEntry sourceEntry = source_.getTable("glyf");
			if (sourceEntry != null) 
			{
				// loca needs one extra entry holding the end offset of the last glyph.
				locations_ = new int[mappings_.size() + 1];
				int	endOfTable	= source_.getLocaTable_EndOfTable();
				int	nGlyphs	= mappings_.size();
				int	destLocaIndex	= 0;
				System.Collections.IEnumerator i = mappings_.getNewIndexIterator();
				while ( i.MoveNext() ) 
				{
					int	newIndex = IntHelper.intFromObject( i.Current );
					Mapping mapping	= mappings_.getMappingFromNewIndex(newIndex);
					int	sourceGlyphEndOffset;
					int	next = mapping.originalGlyphIndex + 1;
					// The last source glyph has no successor, so its end is the end of the glyf
					// table.
					if (mapping.originalGlyphIndex + 1 >= source_.getMetrics().Length) 
					{
						sourceGlyphEndOffset = endOfTable;
					}
					else 
					{
						sourceGlyphEndOffset = source_.getMetrics()[next].getOffset();
					}

					int	sourceGlyphStartOffset = source_.getMetrics()[mapping.originalGlyphIndex].getOffset();
					int	glyphLength	= sourceGlyphEndOffset - sourceGlyphStartOffset;
					// An out-of-order source loca would give a negative length, so such a glyph is
					// written empty.
					if (glyphLength < 0) 
					{
						glyphLength = 0;
					}
					locations_[destLocaIndex] = dest_.getOffset() - entry.getOffsetOfTable();

					if ((destLocaIndex + 1) == nGlyphs) 
					{
						locations_[nGlyphs] = locations_[destLocaIndex] + glyphLength;
					}
					int		destGlyphStartOffset = dest_.getOffset();
                    dest_.appendFrom(source_, sourceEntry.getOffsetOfTable() + sourceGlyphStartOffset, glyphLength );
					// update glyph numbers
					// NOTE: if some glyphs start later in tableDir than some composing glyphs, the
					// composing glyph number may not be correct - therefore glyphs are first 
					// indexed and the composing glyph numbers are updated in while interation.
					updateComposingGlyphNumbers(destGlyphStartOffset);
					destLocaIndex++;
				}
			}
			entry.setLength( dest_.getOffset() - entry.getOffsetOfTable() );
		}

		protected void writeOverallChecksum()
		{
			long checksum = dest_.calculateChecksum(0, contentLength_);
			// 0xB1B0AFBA minus the sum of the whole file is the TrueType checksumAdjustment value.
			int checksumAdjustment = (int) ((unchecked((int)0xB1B0AFBA)) - checksum);
			dest_.putULong(offsetOfChecksumAdjustment_, checksumAdjustment);
		}

		public int subset(TTFileInMemory source, TTFileInMemory destination, Mappings mappings)
		{
			source_ = source;
			dest_ = destination;
			mappings_ = mappings;

			head = dest_.addDirectoryEntry("head");
			hhea = dest_.addDirectoryEntry("hhea");
			loca = dest_.addDirectoryEntry("loca");
			maxp = dest_.addDirectoryEntry("maxp");
			cvt = null;
			if (source_.getTable("cvt ") != null) 
			{
                cvt = dest_.addDirectoryEntry("cvt ");
			}
			prep = null;
			if (source_.getTable("prep") != null) 
			{
                prep = dest_.addDirectoryEntry("prep");
			}
			glyf = dest_.addDirectoryEntry("glyf");
			// Always 0, so hmtx is always written.
			int isMonospaced = 0;
				hmtx = dest_.addDirectoryEntry("hmtx");
			fpgm = null;
			if (source_.getTable("fpgm") != null) 
			{
                fpgm = dest_.addDirectoryEntry("fpgm");
			}

			// Composite glyphs must have all composing glyphs. Those who are not in the
			// original list of glyphs must be added also.
			findCompositeGlyphs();

			// Create a large enough memory block for the new font.
			dest_.setCapacity(forecastSubsetSize());
			dest_.setOffset(0);
			// write header
			dest_.writeSignature();
			short numTables = (short) dest_.getTableCount();
			dest_.putUShort(numTables);
			// searchRange is the largest power of two not above numTables, times 16, and
			// entrySelector is its log2. rangeShift is numTables*16-searchRange.
			int log2OfMaxPow2LessThanNumTables = BitOperations.Log2((uint)numTables);
			short	searchRange	= (short) ((1 << log2OfMaxPow2LessThanNumTables) * 16);
			dest_.putUShort(searchRange);
			short	entrySelector	= (short) log2OfMaxPow2LessThanNumTables;
			dest_.putUShort(entrySelector);
			short	rangeShift	= (short) (numTables * 16 - searchRange);
			dest_.putUShort(rangeShift);
			dest_.moveToHeadStart();

			// In the following code, the order of updating different tables is
			// important!
			putHeadTable(head);
			putHorizontalHeaderTable(hhea);
			if (isMonospaced == 0) 
			{
                putHmtxTable(hmtx);
			}
			putMaxpTable(maxp);
			if (prep != null) 
			{
				copyTable(prep, "prep");
			}
			if (fpgm != null) 
			{
				copyTable(fpgm, "fpgm");
			}
			if (cvt != null) 
			{
				copyTable(cvt, "cvt ");
			}
			putGlyfTable(glyf);
			putLocaTable(loca);
			// The directory can only be written once every table's offset, length and checksum are
			// final.
			dest_.calculateTableChecksums();
			// write the directory part of the file, now when the checksums are calculated
			dest_.writeHeaders();
			contentLength_ = dest_.getOffset();
			writeOverallChecksum();
			return contentLength_;
		}

		protected void findCompositeGlyphs()
		{
			TableDirectoryEntry	sourceEntry	= source_.getTable("glyf");
			if (sourceEntry != null) 
			{
				GlyphMetric[] metrics		= source_.getMetrics();
				ExtendedMap<int, int> newComponents = new ExtendedMap<int, int>();
				System.Collections.IEnumerator i = mappings_.getNewIndexIterator();
				while (i.MoveNext()) 
				{
					int	newIndex	= IntHelper.intFromObject( i.Current );
					Mapping mapping		= mappings_.getMappingFromNewIndex(newIndex);
					if (mapping != null) 
					{
						getComponents(sourceEntry, metrics, mapping.originalGlyphIndex, newComponents);
					}
				}
				System.Collections.IEnumerator j = newComponents.Keys.GetEnumerator();
				while (j.MoveNext()) 
				{
					int old = IntHelper.intFromObject( j.Current );
					if (! mappings_.containsOldGlyph(old)) 
					{
						// Added components get Unicode 0 and new indexes after all existing
						// glyphs.
						mappings_.add(old, 0);
					}
				}
			}
		}

		/// <summary>
		/// Skips a component's arguments: two words or two bytes, then zero, one, two or four
		/// F2Dot14 words of transform.
		/// </summary>
		protected int advanceBasedOnFlags(int flags, int pos)
		{
			if ((flags & CompositeFlags.ARG_1_AND_2_ARE_WORDS) != 0) 
			{
				pos += 2;
				pos += 2;
			}
			else 
			{
				pos += 2;
			}
			if ((flags & CompositeFlags.WE_HAVE_A_SCALE) != 0) 
			{
				pos += 2;
			}
			else if ((flags & CompositeFlags.WE_HAVE_AN_X_AND_Y_SCALE) != 0) 
			{
				pos += 2;
				pos += 2;
			}
			else if ((flags & CompositeFlags.WE_HAVE_A_TWO_BY_TWO) != 0) 
			{
				pos += 2;
				pos += 2;
				pos += 2;
				pos += 2;
			}
			return pos;
		}


		// MORE_COMPONENTS
		protected void getComponents(TableDirectoryEntry sourceEntry, GlyphMetric[] metrics, int srcIndex, ExtendedMap<int, int> components)
		{
			bool	moreComponents = true;
            // Invalid or out-of-range component indexes are ignored and not followed.
            if (srcIndex < 0 || srcIndex >= metrics.Length)
            {
                return;
            }
			int	pos	= sourceEntry.getOffsetOfTable() + metrics[srcIndex].getOffset();
            // A numberOfContours of zero or more marks a simple glyph, which has no components.
            if (source_.readShort(pos) >= 0)
            {
                return;
            }
			// Skips the 10-byte glyph header: numberOfContours and the bounding box.
			pos += 10;
			while (moreComponents) 
			{		
                ushort flags = (ushort)source_.readUnsignedShort(pos);
				pos += 2;
                ushort glyphIndex = (ushort)source_.readUnsignedShort(pos);
				pos += 2;
                int key = glyphIndex;
				// The visited checks stop recursion on shared or cyclic components.
				if ( glyphIndex < metrics.Length && !mappings_.containsOldGlyph(key) && !components.ContainsKey(key) ) 
				{
					components[key] = key;
					getComponents(sourceEntry, metrics, glyphIndex, components);
				}
				pos = advanceBasedOnFlags(flags, pos);
				moreComponents = ((flags & CompositeFlags.MORE_COMPONENTS) != 0);
			}
		}

		protected void updateComposingGlyphNumbers(int destGlyphOffsetTable)
		{		
			bool	moreComponents	= true;
			int	pos			= destGlyphOffsetTable;

            if (dest_.readShort(pos) >= 0)
            {
                return;
            }
			pos += 10;
			while (moreComponents) 
			{
                int flags = dest_.readUnsignedShort(pos);
				pos += 2;
				int oldGlyphIndex = dest_.readUnsignedShort(pos);
				int newGlyphIndex = mappings_.getNewIndex(oldGlyphIndex);
				// An unmapped component keeps its original index.
				if (newGlyphIndex != Mappings.NOMAP) 
				{
					dest_.putUShort(pos, newGlyphIndex);
				}
				pos += 2;
				pos = advanceBasedOnFlags(flags, pos);
				moreComponents = ( (flags & CompositeFlags.MORE_COMPONENTS) != 0);
			}
		}

        private int pad4(int size)
        {
            int r = size % 4;
            if (r <= 0)
            {
                return size;
            }
            return size + 4 - r;
        }

		/// <summary>
		/// Uses the same length rule as putGlyfTable so that the forecast matches what is written.
		/// </summary>
		protected int calculateSizeOfGlyfTable(TableDirectoryEntry entry)
		{
			int sizeOfGlyfTable = 0;
			TableDirectoryEntry sourceEntry = source_.getTable("glyf");
			if (sourceEntry != null) 
			{
				int	endOfTable	= source_.getLocaTable_EndOfTable();
				int	nGlyphs;
                nGlyphs = mappings_.size();
				int	destLocaIndex	= 0;
				System.Collections.IEnumerator i = mappings_.getNewIndexIterator();
				while (i.MoveNext()) 
				{
					int	newIndex = IntHelper.intFromObject( i.Current );
					Mapping mapping = mappings_.getMappingFromNewIndex(newIndex);
					int	sourceGlyphEndOffset;
					int	next = mapping.originalGlyphIndex + 1;
					if (mapping.originalGlyphIndex + 1 >= source_.getMetrics().Length) 
					{
						sourceGlyphEndOffset = endOfTable;
					}
					else 
					{
						sourceGlyphEndOffset = source_.getMetrics()[next].getOffset();
					}
					int	sourceGlyphStartOffset = source_.getMetrics()[mapping.originalGlyphIndex].getOffset();
					int	glyphLength	= sourceGlyphEndOffset - sourceGlyphStartOffset;
					if (glyphLength < 0) 
					{
						glyphLength = 0;
					}
					sizeOfGlyfTable += glyphLength;
					destLocaIndex++;
				}
			}
			return sizeOfGlyfTable;
		}

		/// <summary>
		/// Predict the size of the subsetted ttf. Most often this is right - in some
		/// cases some composite glyphs are included even if they are not needed ->
		/// too large ttf - or not all glyphs tried to be subsetted are included in ->
		/// too small ttf.
		/// </summary>
		/// <returns>The predicted size in bytes of the subsetted ttf.</returns>
		private int forecastSubsetSize()
		{
			int size = 0;
			size = 12;
			int numTables = 0;
			// we always have the following
			numTables++; // head
			numTables++; // hhea
			numTables++; // loca
			// following may or may not be present
			if (maxp != null) 
			{
				numTables++;
			}
			if (prep != null) 
			{
				numTables++;
			}
			if (fpgm != null) 
			{
				numTables++;
			}
			if (cvt != null) 
			{
				numTables++;
			}
			numTables++; // hmtx
			numTables++; // glyf
			size += (numTables * 16);
			
			TableDirectoryEntry	de	= source_.getTable("head");
			if (de != null) 
			{
				size += de.getLength();
			}
			de = source_.getTable("hhea");
			if (de != null) 
			{
				size = pad4(size);
				size += de.getLength();
			}
			size = pad4(size);
			// 4 bytes for each glyph, matching putHmtxTable's advance and lsb pair.
			size += mappings_.size() * 4; // assuming the original font had full hmetrics
			de = source_.getTable("maxp");
			if (de != null) 
			{
				size = pad4(size);
				size += de.getLength();
			}
			de = source_.getTable("prep");
			if (de != null) 
			{
				size = pad4(size);
				size += de.getLength();
			}
			de = source_.getTable("fpgm");
			if (de != null) 
			{
				size = pad4(size);
				size += de.getLength();
			}
			de = source_.getTable("cvt ");
			if (de != null) 
			{
				size = pad4(size);
				size += de.getLength();
			}
			size = pad4(size);
			size += calculateSizeOfGlyfTable(glyf);
			size = pad4(size);
			size += (mappings_.size() + 1) * 4; // add length of loca table
			return size;
		}
	}
}
