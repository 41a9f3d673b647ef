/*
 * Path step that clips to the current path and ends it through the text state.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class ClipPathComponent : PathComponent {
    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) { ts.ClipAndEnd(rc); }
}
