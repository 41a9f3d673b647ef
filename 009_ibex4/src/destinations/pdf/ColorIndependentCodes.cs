using ibex4.utils.helpers;
using System;

namespace ibex4.destinations.pdf
{
    /// <summary>
    /// PDF Graphics Color Independent Commands.
    /// </summary>
    abstract class ColorIndependentCodes
    {
        // PDF codes:
        public static readonly Byte[] SPACE_BYTES = ByteHelper.getBytes(" ");
    }
}
