/*
 * Path step holding an end point. Executing it draws a straight line from the current point to
 * that point.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class LineToPathComponent : PathComponent {
    public int X, Y;

    public LineToPathComponent(int InX, int InY) {
        X = InX;
        Y = InY;
    }

    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) { ts.lineTo(rc, X, Y); }
}
