/*
 * Turns a character element into an FOCharacter that holds the first character of its character
 * property. The FOCharacter is then appended to the current text destination and pushed on the
 * context stack.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:character.
/// </summary>
internal class CharacterTag : Tag
{
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        FOCharacter ch = new FOCharacter(rc);
        ch.SetProperties_ZOrder_Parent(attrs, context, true);
        string? s = ch.get(Ids.CHARACTER).getString(ch);
        // A null or empty value only logs a warning; the FOCharacter is still appended and pushed,
        // with no character in it.
        if (s == null || s.Length == 0)
        {
            ibex4.logging.Logger.getLogger().warning("A character element at " + ch.getXMLLocation() +
                                                     " has no " + Ids.names[118] + " attribute");
        }
        else
        {
            // Only the first char is kept, so a value of "ab" yields 'a'; the bidi type resolver
            // is passed along with it.
            ch.appendCharacter(s[0], rc.getBidiTypeResolver());
        }
        appendInlineToCurrentTextDestination(context, ch);
        context.push(ch);
    }
}
