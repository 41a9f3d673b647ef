/*
 * Path step that sets the stroke width to the value given at construction.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class SetWidthComponent : PathComponent {
    private int Width;

    public SetWidthComponent(int InWidth) { Width = InWidth; }

    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) { ts.setStrokeWidth(rc, Width); }
}
