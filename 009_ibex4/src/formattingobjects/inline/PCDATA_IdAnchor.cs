/*
 * A word element that is never treated as whitespace and writes through the base writer unchanged,
 * adding no state of its own.
 */
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects.inline
{
	internal class PCDATA_IdAnchor : WordBase, IPDFWritable
    {
        public PCDATA_IdAnchor(FRenderingContext rc, float fs, FLogicalPage page) : base(rc, fs, page)
        {
        }

        public override IPDFWriter getWriter()
        {
            return base.getWriter();
        }

        public override bool getIsWhitespace()
        {
            return false;
        }
    }
}
