using ibex4.destinations.pdf.primitives;
using ibex4.destinations.pdf.writers;
using ibex4.exceptions;
using ibex4.logical;
using ibex4.renderer;


namespace ibex4.formattingobjects.inline
{
	// A pos of character data that specifies a point at which a line can be broken.  
	// This is a utility class, not part of the formatting object tree.
	internal abstract class PCDATA_WordBreakBase : FPCDATA, ibex4.interfaces.IPDFWritable
	{
		public PCDATA_WordBreakBase(FRenderingContext rc, float fontSize, FLogicalPage page) : base(rc, fontSize, page)
		{
		}

        public PCDATA_WordBreakBase(FRenderingContext rc) : base(rc)
        {
        }

        /// <summary>
        /// A break point counts as whitespace for line building.
        /// </summary>
        public override bool getIsWhitespace()
		{
			return true;
		}

        /// <summary>
        /// Justification does not widen a break point.
        /// </summary>
        public override void expandNonSpacesBy(float increase)
        {
        }

        public override ibex4.interfaces.IPDFWriter getWriter()
        {
            return WriterFactory.wordBreakWriter;
        }

        /// <summary>
        /// Returning false for both neighbours lets a line break fall on either side of this point.
        /// </summary>
        public override bool getNaturalLanguageBreaksKeepWithNext()
        {
            return false;
        }

        public override bool getNaturalLanguageBreaksKeepWithPrev()
        {
            return false;
        }
    }
}
