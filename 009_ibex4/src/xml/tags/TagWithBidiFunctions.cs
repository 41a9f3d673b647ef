/*
 * Used by the inline and bidi-override tags to bracket an inline's content with Unicode
 * directional control characters. insertBidiStartCharacters adds an opening embedding or override
 * character, and insertBidiEndCharacters adds a pop character. Each character is a
 * PCDATA_BidiControlCode appended to the current text destination with the inline as its parent.
 * Callers run the start method when the inline opens and the end method when it closes, so the
 * control codes surround the inline's content.
 */
using ibex4.bidi;
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.properties;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Abstract between tags fo:bidi-override and fo:inline which shares bidi functions.
/// </summary>
internal abstract class TagWithBidiFunctions : Tag
{
    protected void insertBidiStartCharacters(FRenderingContext rc, XMLContext context, FOInline node)
    {
        string unicodeBidi = node.get(Ids.UNICODE_BIDI).getSpecifiedWithUnits();
        string direction = node.get(Ids.DIRECTION).getSpecifiedWithUnits();

        // A value of normal means no embedding, so nothing is inserted here.
        if ("normal".Equals(unicodeBidi))
        {
            return;
        }

        PCDATA_BidiControlCode start = new PCDATA_BidiControlCode(rc);
        BidiTypeResolver btr = rc.getBidiTypeResolver();
        bool insert = false;
        // Only four combinations insert anything: embed with ltr or rtl, and bidi-override with
        // ltr or rtl. Any other unicode-bidi or direction value leaves insert false and adds
        // nothing.
        if ("embed".Equals(unicodeBidi))
        {
            if ("ltr".Equals(direction))
            {
                start.appendCharacter((char)8234, btr.getType(8234)); //LEFT TO RIGHT EMBEDDING
                insert = true;
            }
            else if ("rtl".Equals(direction))
            {
                start.appendCharacter((char)8235, btr); //RIGHT TO LEFT EMBEDDING
                insert = true;
            }
        }
        else if ("bidi-override".Equals(unicodeBidi))
        {
            if ("ltr".Equals(direction))
            {
                start.appendCharacter((char)8237, btr); //LEFT-TO-RIGHT OVERRIDE
                insert = true;
            }
            else if ("rtl".Equals(direction))
            {
                start.appendCharacter((char)8238, btr); //RIGHT-TO-LEFT OVERRIDE
                insert = true;
            }
        }
        if (insert)
        {
            start.setParent(node);
            appendInlineToCurrentTextDestination(context, start);
        }
    }

    protected void insertBidiEndCharacters(FRenderingContext rc, XMLContext context, FOInline node)
    {
        string unicodeBidi = node.get(Ids.UNICODE_BIDI).getSpecifiedWithUnits();
        // The pop depends only on unicode-bidi, so it is added for embed and bidi-override
        // whatever the direction is.
        if ("embed".Equals(unicodeBidi) || "bidi-override".Equals(unicodeBidi))
        {
            node.get(Ids.DIRECTION).getSpecifiedWithUnits(); //irrelevant when closing
            PCDATA_BidiControlCode end = new PCDATA_BidiControlCode(rc);
            end.appendCharacter((char)8236, rc.getBidiTypeResolver()); //POP DIRECTIONAL FORMATTING
            end.setParent(node);
            appendInlineToCurrentTextDestination(context, end);
        }
    }
}
