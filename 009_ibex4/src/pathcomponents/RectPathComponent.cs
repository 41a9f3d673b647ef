/*
 * Path step that adds a rectangle from the stored top, left, width and height.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class RectPathComponent : PathComponent {

    public int Top, Left, Width, Height;

    public RectPathComponent(int top, int left, int width, int height) {
        this.Top = top;
        this.Left = left;
        this.Width = width;
        this.Height = height;
    }

    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) {
        // Height is negated, so the rectangle extends toward lower y from Top. A height of 50 is
        // passed as -50.
        ts.rect(rc, Left, Top, Width, -Height);
    }
}
