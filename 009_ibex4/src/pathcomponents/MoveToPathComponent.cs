/*
 * Path step holding a point. Executing it moves the current point there without drawing.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class MoveToPathComponent : PathComponent {
    int X, Y;

    public MoveToPathComponent(int InX, int InY) {
        X = InX;
        Y = InY;
    }

    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) { ts.moveTo(rc, X, Y); }
}
