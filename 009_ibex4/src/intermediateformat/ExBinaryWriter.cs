using System.Text;
using System.IO;

namespace ibex4.intermediateformat
{
    class ExBinaryWriter : System.IO.BinaryWriter
    {

        /// <summary>
        /// Strings are written with UTF-8, so the matching reader must use UTF-8 too.
        /// </summary>
        public ExBinaryWriter(System.IO.Stream stream) : base(stream, new System.Text.UTF8Encoding()) { }

        /// <summary>
        /// Expose BinaryWriter's protected Write7BitEncodedInt()
        /// </summary>
        public void xWrite7BitEncodedInt(int value)
        {
            this.Write7BitEncodedInt(value);
        }

        /// <summary>
        /// Returns the file pointer (from the start of the file) to the current position. This is
        /// used to set the offset pointer in the root header.
        /// </summary>
        public long getCurrentPosition()
        {
            // Seeking 0 from Current moves nothing and returns the absolute position. This also
            // flushes the writer's buffer.
            return this.Seek(0, System.IO.SeekOrigin.Current);
        }

    }
}
