using ibex4.destinations.pdf.writers;
using ibex4.renderer;

namespace ibex4.logical
{

	// This class is a reference area that is the "parent" of all other
	// reference areas.  It has a fixed orientation in that its width and height
	// do not swap when the page orientation is changed 
	internal class PageViewportArea : FixedOrientationArea
    {
        /// <summary>
        /// The page-level reference area; its width and height do not swap when orientation
        /// changes.
        /// </summary>
        public PageViewportArea(FRenderingContext rc) : base(rc)
        {
        }
    }
}
