/*
 * Page regions: the four edge regions, the body, the footnote area and the footnote separator.
 */
namespace ibex4.constants
{
    internal enum ERegionType { Start, End, Before, After, Body,
        Footnote, FootnoteSeparator };
}
