namespace ibex4.fonts.truetype.tables
{
    using System;
    using System.Collections.Generic;
    using ibex4.collections;
    using ibex4.exceptions;
    using ibex4.logging;

    /** <p>
    * The offset subtable begins at the start of an sfnt file. The subtable identifies the font file as a TrueType font file and establishes the number of tables that are in the file. It also contains summary information that enables a rapid search of the Table Directory.
    * </p>
    *
    * <p>The offset subtable has the following format:</p>
       <table border="1">
        <tr>
            <th>Type</th>
            <th>Name</th>
            <th>Description</th>
        </tr>
        <tr>
            <td>FIXED</td>
            <td>sfnt version</td>
            <td>0x00010000 for version 1.0.</td>
        </tr>
        <tr>
            <td>USHORT</td>
            <td>numTables</td>
            <td>Number of tables.</td>
        </tr>
        <tr>
            <td>USHORT</td>
            <td>searchRange</td>
            <td>
                (Maximum power of 2 &lt;= numTables) x 16.
            </td>
        </tr>
        <tr>
            <td>USHORT</td>
            <td>entrySelector</td>
            <td>
                Log2(maximum power of 2 &lt;= numTables).
            </td>
        </tr>
        <tr>
            <td>USHORT</td>
            <td>rangeShift</td>
            <td>numTables x 16-searchRange.</td>
        </tr>
    </table>
        *
    * <p>When using the TrueType font on the Macintosh platform, use the value 'true' for the
    * sfnt version, which is indicated by the hex values 74 72 75 65. Using 0x00010000 as the sfnt version also works.</p>
    * This class normally contains 9 tables, but can contain more. The following are 
    * defined tables:
    * <ul>
    * <li>cmap - Character to glyph mapping table. Required.</li>
    * <li>glyph - Glyph data table. Required.</li>
    * <li>head - Font Header table. Required.</li>
    * <li>hhea - Horizontal header table. Required.</li>
    * <li>hmtx - Horizontal metrics table. Required.</li>
    * <li>loca - Index to location. Required.</li>
    * <li>maxp - Maximum profile. Required</li>
    * <li>prep - CVT Program. Required.</li>
    * <li>cvt  - Control Value Table. Required only if the prep table is present.</li>
    * <li>post - Printer metrics table. Required.</li>
    * <li>name - Naming Table. Required.</li>
    * <li>kern - Kerning table. Required.</li>
    * </ul>
    * </p>
    */
    class TableDirectory
    {
        /// <summary>
        /// Keyed by table tag string; iteration order here is the order entries are written back to
        /// the file.
        /// </summary>
        private ExtendedMap<object, object> _entries = new ExtendedMap<object, object>();

        private int _numTablesRead;
        public long searchRange;
        public long entrySelector;
        public long rangeShift;

        public void setNumTablesRead(int count)
        {
            _numTablesRead = count;
        }

        public int getNumTables()
        {
            // A count set from the file header wins over the number of entries added, so the two
            // can differ; zero falls back to the entry count.
            if (_numTablesRead != 0)
            {
                return _numTablesRead;
            }
            else if (_entries != null)
            {
                return _entries.Count;
            }
            // Only reached if the entry map is null.
            return 0;
        }

        /// <summary>
        /// Tests if a table has an entry in the directory.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool tableExists(string name)
        {
            TableDirectoryEntry entry = getEntry(name);
            return entry != null;
        }

        /// <summary>
        /// Unlike getLengthForTable, a missing table throws NoSuchTableException here instead of
        /// returning a default, so check tableExists first for optional tables.
        /// </summary>
        public int getOffsetForTable(string name)
        {
            TableDirectoryEntry entry = getEntry(name);
            if (entry != null)
            {
                return entry.getOffsetOfTable();
            }
            else
            {
                Logger.getLogger().fine("Table " + name + " not found in true type font file");
                throw new NoSuchTableException(name);
            }
        }

        /// <summary>
        /// A missing table yields length 0, which callers cannot tell apart from a present but
        /// empty table.
        /// </summary>
        public int getLengthForTable(string name)
        {
            TableDirectoryEntry entry = getEntry(name);
            if (entry != null)
            {
                return entry.getLength();
            }
            else
            {
                return 0;
            }
        }

        public TableDirectoryEntry getEntry(string name)
        {
            // A null name returns null rather than looking up the map.
            return name != null ? (TableDirectoryEntry)_entries[name] : null;
        }

        public TableDirectoryEntry addDirectoryEntry(string name)
        {
            // Each tag may appear once; a second add throws so an earlier entry is never silently
            // replaced.
            if (getEntry(name) != null)
            {
                throw new IbexException("Attempted to add duplicate " + name
                                               + " table to TTF header ");
            }
            var entry = new TableDirectoryEntry(name);
            _entries[name] = entry;
            return entry;
        }

        public int getTableCount()
        {
            return _entries.Count;
        }

        /// <summary>
        /// Checksums are taken from the table bytes already in the file, so offsets and lengths
        /// must be set before this runs.
        /// </summary>
        public void calculateTableChecksums(TTFileInMemory file)
        {
            foreach (KeyValuePair<object, object> tuple in _entries)
                ((TableDirectoryEntry)tuple.Value).calculateChecksum(file);
        }

        public void write(TTFileInMemory file)
        {
            // The caller's write position is saved and restored, so writing the directory does not
            // disturb other output.
            int current = file.getOffset();
            // Entries start at byte 12, right after the 12-byte offset subtable whose fields total
            // 4 + 2 + 2 + 2 + 2.
            file.setOffset(12);
            foreach (KeyValuePair<object, object> tuple in _entries)
                ((TableDirectoryEntry)tuple.Value).write(file);
            file.setOffset(current);
        }
    }
}
