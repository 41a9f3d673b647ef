/*
 * Abstract base for TrueType file readers. It fixes the byte sizes of the format's data types,
 * gives shallow copying, and leaves checksum calculation to subclasses.
 */
using ibex4.exceptions;
using System;

namespace ibex4.fonts
{
    internal abstract class TTFile : ICloneable
    {
        public const int GLYPHS_IN_MAC_STANDARD_ORDER = 257;

        public static readonly int SIZEOF_ULONG = 4;
        public static readonly int SIZEOF_USHORT = 2;
        public static readonly int SIZEOF_LONGDATETIME = 8;
        public static readonly int SIZEOF_FWORD = 2;
        public static readonly int SIZEOF_UFWORD = 2;
        public static readonly int SIZEOF_SHORT = 2;
        public static readonly int SIZEOF_CHAR = 1;
        public static readonly int SIZEOF_BYTE = 1;
        public static readonly int SIZEOF_2DOT14 = 2;
        public static readonly int SIZEOF_FIXED = 4;

        protected static readonly int NAMEID_POSTSCRIPT_NAME = 6;		// face name with no spaces

        public object Clone()
        {
            try
            {
                // MemberwiseClone makes a shallow copy, so array and object fields stay shared
                // with the original.
                return MemberwiseClone();
            }
            catch (Exception e)
            {
                // Any failure while cloning comes back wrapped in IbexException.
                throw new IbexException(e);
            }
        }

        /// <summary>
        /// Subclasses compute a checksum over len bytes starting at start.
        /// </summary>
        public abstract long calculateChecksum(int start, int len);
    }
}
