/*
 * Path step that holds a colour and sets it as the stroking colour when run. The factory can share
 * one instance per colour.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
using ibex4.color;
namespace ibex4.pathcomponents;

class SetStrokingColorComponent : PathComponent {
    
    private FOColour _color;

    public SetStrokingColorComponent(FOColour color) {
        this._color = color;
    }

    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) {
        ts.setStrokingColor(rc, _color);
    }
}
