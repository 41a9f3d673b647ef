namespace ibex4.fonts.truetype.tables
{
    using System;
    using System.IO;


    /** <p>
    * The Table Directory begins immediately after the header.
    * The directory is an array of records that identify the 
    * tables contained in the font file. The number of entries 
    * in this array is specified by the numTables field in the 
    * header. Records in the Table Directory must be arranged 
    * in alphabetical order according to the tags by which the 
    * tables are identified. According to the TrueType spec,
    * there can be from 9 to 26 tables defined.
    * </p>
    *
    * <p>The Table Directory has the following format:</p>
    
       <table border="1">
        <tr>
            <th>Type</th>
            <th>Name</th>
            <th>Description</th>
        </tr>
        <tr>
            <td>ULONG</td>
            <td>tag</td>
            <td>4-byte identifier.</td>
        </tr>
        <tr>
            <td>ULONG</td>
            <td>checkSum</td>
            <td>Checksum for this table.</td>
        </tr>
        <tr>
            <td>ULONG</td>
            <td>offset</td>
            <td>Offset from beginning of sfnt.</td>
        </tr>
        <tr>
            <td>ULONG</td>
            <td>length</td>
            <td>Length of this table.</td>
        </tr>
    </table>
    */
    class TableDirectoryEntry
    {
        private string tag_;
        private int checksum_;
        private int offsetOfTable_;
        private int lengthOfTable_;

        public TableDirectoryEntry(string name)
        {
            tag_ = name;
        }

        public TableDirectoryEntry() { }

        public void setTag(string name)
        {
            tag_ = name;
        }

        public int getChecksum()
        {
            return checksum_;
        }

        public string getTag()
        {
            return tag_;
        }

        public int getLength()
        {
            return lengthOfTable_;
        }

        public int getOffsetOfTable()
        {
            return offsetOfTable_;
        }

        /// <summary>
        /// Offset, length and checksum are stored as int; values above int.MaxValue wrap to
        /// negative, and write emits them as ULONG bit patterns.
        /// </summary>
        public void setOffsetOfTable(long off)
        {
            offsetOfTable_ = (int)off;
        }

        public void setLength(long len)
        {
            lengthOfTable_ = (int)len;
        }

        public void setChecksum(long value)
        {
            checksum_ = (int)value;
        }

        public void calculateChecksum(TTFileInMemory file)
        {
            // Length is rounded up so the checksum covers whole four-byte words.
            int length = lengthOfTable_;
            // Adds the gap to the next multiple of 4: length 5 gives 8 and 7 gives 8.
            int zeroPaddingCount = lengthOfTable_ % 4;
            if (zeroPaddingCount != 0)
            {
                length += 4 - zeroPaddingCount;
            }
            checksum_ = (int)file.calculateChecksum(offsetOfTable_, length);
        }

        public void write(TTFileInMemory file)
        {
            // Writes tag, checksum, offset and length in that order, matching the directory record
            // layout.
            file.putString(tag_);
            file.putULong(checksum_);
            file.putULong(offsetOfTable_);
            file.putULong(lengthOfTable_);
        }
    }
}
