using ibex4.constants;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.logical
{
	// A reference area that is the Page Reference Area.
	// This is the parent and encompasses the whole of the
	// area of the page on which we are drawing.
	internal class PageReferenceArea : ObjectWithAttributes, AReferenceArea
	{
        // constructor - dependency injected
        public PageReferenceArea(FRenderingContext rc) : base(rc)
        {
        }

        // Accept a visitor on the visitor pattern
        public void accept(IVisitor visitor)
		{
			// Visits only this area itself; no child areas are passed to the visitor here.
			visitor.visit(this);
		}
	}
}
