using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:footnote.
/// </summary>
internal class FootnoteTag : AbstractBlockTag
{
    /// <summary>
    /// The id defaults to empty when the attribute is missing, so the footnote is still built and
    /// later checks can run.
    /// </summary>
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        string id = "";
        if (attrs != null && attrs.ContainsKey("id")) //should always be true
        {
            id = attrs["id"];
        }
        return new FOFootnote(rc, id);
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        ObjectWithAttributes? objAtts = context.peek();
        FOFootnote? footnote = null;
        if (objAtts != null && objAtts is FOFootnote)
        {
            footnote = (FOFootnote)objAtts;
        }

        // A footnote without an inline anchor has nothing in the text to cite it, so it is removed
        // from the nearest ancestor that collects footnotes.
        if (footnote != null && !footnote.getAnchorExists())
        {
            Logger.getLogger().warning("footnote at " + footnote.getXMLLocation() +
                                       " is missing mandatory <fo:inline> child before <fo:footnote-body>");
        }

        //maybe delete the footnote.  We can't catch all the footnote-invalid-nature cases until after the parent has been added (e.g. checking that the footnote's parent is in a block)
        if (footnote != null && !footnote.getAnchorExists())
        {
            ObjectWithAttributes? fowa;
            fowa = objAtts;
            // Only the nearest IContainFootnotes ancestor is searched; the walk stops there
            // because that is where attachChildObjectToParent registered it.
            while (fowa != null)
            {
                if (fowa is IContainFootnotes)
                {
                    ((IContainFootnotes)fowa).deleteFootnote(footnote);
                    break;
                }

                fowa = fowa.getParent();
            }
        }

        // The page sequence is flagged even when the footnote was just deleted, so a dropped
        // footnote still marks the sequence as containing footnotes.
        rc.getCurrentPageSequence().setContainsFootnotes(true);
        base.end(rc, context);
    }

    public override void attachChildObjectToParent(XMLContext context, BlockLevelNode block)
    {
        //Attach a footnote to the parent IContainFootnotes.  If the footnote has no such parent
        //we issue warnings when we later handle the contents of the footnote-body.
        ObjectWithAttributes? footnoteParent = block.getParent();
        // If no ancestor implements IContainFootnotes the footnote stays unregistered; no error is
        // raised here.
        while (footnoteParent != null)
        {
            if (footnoteParent is IContainFootnotes)
            {
                ((IContainFootnotes)footnoteParent).addFootnote((FOFootnote)block);
                break;
            }

            footnoteParent = footnoteParent.getParent();
        }

        block.appendInheritedAttributesUpToFlow();
        ObjectWithAttributes? obj = context.peek();
        // Records the enclosing list block so footnote placement can account for list nesting.
        if (obj is FOFootnote foot)
        {
            foot.setClosestAncestorListBlock(context.getContainingListBlock());
        }
    }
}
