/*
 * Zero-width inline that stands in a line for a footnote anchor. It reports the owning footnote
 * anchor's number, or 0 when the owner is not an FOInlineFootnoteAnchor, and writes nothing.
 */
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects.inline
{
	internal class FootnoteAnchor : FInlineLevelNode, IPDFWritable
	{
		public FootnoteAnchor( FRenderingContext rc, FOInline owner) : base(rc) {
			if (owner is FOInlineFootnoteAnchor)
				this.m_owner = (FOInlineFootnoteAnchor)owner;
		}
		private FOInlineFootnoteAnchor m_owner;
        /// <summary>
        /// The visitor sees this node pushed as its own context around the visit.
        /// </summary>
        public override void accept(IVisitor visitor)
        {
			visitor.push(this);
			visitor.visit(this);
			visitor.pop();

		}
        public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine)
        {
			this.allocation_ipd = 0;

		}
		public int getFootnoteNumber()
		{
			if(this.m_owner==null)
			{
				return 0;
			}
			return this.m_owner.getFootnoteNumber();
		}

		public IPDFWriter getWriter()
        {
			return new NullWriter();
        }
    }
}
