/*
 * Character data for a footnote anchor; it keeps the footnote number it was created with and is
 * never treated as whitespace.
 */
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects.inline
{
	internal class PCDATA_FootnoteAnchor : FPCDATA, IPDFWritable
    {
        int _footnoteNumber;

        public PCDATA_FootnoteAnchor(FRenderingContext rc, float fs, FLogicalPage page, int footnoteNumber) : base(rc, fs, page)
        {
            _footnoteNumber = footnoteNumber;
        }

        public override bool getIsWhitespace()
        {
            return false;
        }

        public int getFootnoteNumber()
        {
            return _footnoteNumber;
        }



        public override IPDFWriter getWriter()
        {
            // With no letters there is nothing to draw, so a NullWriter takes the write instead of
            // the base writer.
            if (getLetterCount() == 0)
            {
                return new NullWriter();
            }

            return base.getWriter();
        }
    }
}
