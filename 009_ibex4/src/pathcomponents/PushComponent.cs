/*
 * Path step that saves the graphics state through the text state.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class PushComponent : PathComponent {
    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) { ts.pushGraphicsState(rc); }
}
