/*
 * GPOS lookup kinds; the values 4 and 9 are the OpenType numbers for mark-to-base and extension
 * positioning.
 */
namespace ibex4.fonts
{
    enum LookupType {
        MarkToBase = 4,
        ExtensionPositioning = 9
    }
}
