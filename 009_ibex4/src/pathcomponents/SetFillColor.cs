using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
using ibex4.color;
namespace ibex4.pathcomponents;

/// <summary>
/// The non-stroking color is called the "fill color" in SVG
/// </summary>
class SetFillColor : PathComponent {
    
    private FOColour _color;

    public SetFillColor(FOColour color) {
        this._color = color;
    }

    public FOColour getColor() {
        return _color;
    }

    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) {
        ts.setNonStrokingColor(rc, _color);
    }
}
