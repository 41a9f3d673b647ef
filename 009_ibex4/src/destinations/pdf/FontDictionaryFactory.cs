/*
 * Builds a font resource dictionary keyed by each physical font's unique name, pointing to the
 * font by indirect reference. Any font still numbered 0 first gets a number from rc.getNext(). A
 * null or empty list yields an empty dictionary.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.destinations.pdf;

internal class FontDictionaryFactory
{
    public static FPrimitiveDictionary
        make(ExtendedList<object> usedFonts, FRenderingContext rc)
    {
        FPrimitiveDictionary return_me = new FPrimitiveDictionary();
        if (usedFonts == null || usedFonts.Count == 0)
            return return_me;

        foreach (ILogicalFont lf in usedFonts)
        {
            IPhysicalFont pf = rc.getPhysicalFontFromLogicalFont(rc, lf);
            if (pf.getNumber() == 0)
            {
                pf.setNumber(rc.getNext());
            }

            return_me.addEntry(new Name(pf.getUniqueName()),
                new IndirectReference((IHasReference)pf));
        }

        return return_me;
    }
}
