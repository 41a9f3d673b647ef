/*
 * Inline object that sets its containing hyperlink number to its own object number; error messages
 * call it basic-link.
 */
using ibex4.formattingobjects.inline;
using ibex4.renderer;

namespace ibex4.formattingobjects;

internal class FOBasicLink : FOInline
{
    public FOBasicLink(FRenderingContext rc) : base(rc)
    {
        ContainingHyperlinkNumber = ObjectNumberInternal;
    }

    public override string getDescriptionForErrorMessages()
    {
        return "basic-link";
    }
}
