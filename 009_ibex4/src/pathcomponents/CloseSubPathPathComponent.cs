/*
 * Path step that closes the current subpath through the text state.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class CloseSubPathPathComponent : PathComponent {
    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) { ts.closePath(rc); }
}
