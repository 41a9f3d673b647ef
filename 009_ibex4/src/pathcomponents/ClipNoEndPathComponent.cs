/*
 * Path step that sets the stroke width to zero and then clips to the current path without ending
 * it.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class ClipNoEndPathComponent : PathComponent {
    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) {
        ts.setStrokeWidth(rc, 0);
        ts.ClipNoEnd(rc);
    }
}
