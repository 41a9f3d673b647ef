using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf.fonts
{
    /// <summary>
    /// The CIDSystemInfo dictionary of a CID font: /Registry, /Ordering and /Supplement of the
    /// character collection, written in place inside the font dictionary.
    /// </summary>
    class CIDSystemInfo : FPrimitiveDictionary
    {
    }
}
