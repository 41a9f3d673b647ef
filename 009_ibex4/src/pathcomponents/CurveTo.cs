using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

/// <summary>
/// This is defined in the context of a cubic Bézier curve.
/// </summary>
class CurveTo : PathComponent {

    /// <summary>
    /// Cubic Bézier segment from the current point to _x, _y, bent by two control points.
    /// </summary>
    XY _control1;
    XY _control2;
    int _x;
    int _y;

    public CurveTo(int x, int y, XY control1, XY control2) {
        _x = x;
        _y = y;
        _control1 = control1;
        _control2 = control2;
    }

    public int getX() {
        return _x;
    }

    public int getY() {
        return _y;
    }

    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) {
        // The end point is passed before the control points.
        ts.bezierCurveToMps(rc, _x, _y, _control1, _control2);
    }
}
