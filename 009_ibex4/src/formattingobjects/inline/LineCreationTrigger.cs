using ibex4.utils.columnwidthcalcs;
using ibex4.destinations.pdf.writers;
using ibex4.utils.helpers;
using ibex4.collections;
using ibex4.renderer;
using ibex4.interfaces;
using ibex4.logical;

namespace ibex4.formattingobjects.inline
{
	// A synthetic node which is used to start the line building process.
	// When it is absorbed we know that there is a full line.
	internal class LineCreationTrigger : FInlineLevelNode, IPDFWritable
	{
		public LineCreationTrigger( FRenderingContext rc) : base(rc) { }
		public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
		{
			return new AutoData();
		}
		public IPDFWriter getWriter()
		{
			return new NullWriter();
		}
		public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine) 
		{
			this.allocation_ipd = 0;
		}
		public override void accept(IVisitor visitor) {
			visitor.push(this);
			visitor.visit(this);
			visitor.pop();

		}
	}
}
