/*
 * A formatting object that adds nothing to its FormattingObject base.
 */
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    class JavascriptNode : FormattingObject
    {
        public JavascriptNode(FRenderingContext rc) : base(rc) { }
    }
}
