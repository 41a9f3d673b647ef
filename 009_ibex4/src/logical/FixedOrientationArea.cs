using ibex4.constants;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.logical
{

	// A "Container" area that is linked to a set of
	// borders (see superclass) but does not have a table
	// or abstract parents so can be thought of as a blank box
	// containing stuff.
	// Modified 20Feb2004 to extend for local page orientation
	// such that any areas of this type do not propagate
	// a change in the prevailing locvalue flag.  Thus
	// we only rotate the area that we want to rotate
	// and not its children.  (The lack of inheritance
	// allows us to do that).
	// January 2009 for Ibex 7 broken out into abstract class
	// as we have to replicate this behaviour in both svg and fo.
	internal class FixedOrientationArea : ObjectWithAttributes, AReferenceArea
    {
		// allow the width & height of the bounding box
		// to be tracked
		public NonRotateableArea nonrotateablearea = new NonRotateableArea();

		public FixedOrientationArea(FRenderingContext rc) : base(rc)
        {
        }
    }
}
