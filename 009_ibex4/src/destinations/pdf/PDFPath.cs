/*
 * A queued path item that, when content is written, draws its point path with its transform
 * through the page text state, then resets that state.
 */
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.destinations.pdf
{
    internal class PDFPath : GraphicObject, IWriteable_NeedsPageState
    {
        FPointPath _path;

        public override void writeAsPDF(FRenderingContext rc, FTextState pts)
        {
            pts.renderGraphicsPath(rc, _path, _transform);
            pts.reset(rc);
        }

        public PDFPath(FPointPath p)
        {
            _path = p;
        }
    }
}
