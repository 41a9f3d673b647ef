/*
 * Path step that validates the text state for a dash pattern change, then sets a fixed dotted
 * pattern.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class DottedPathComponent : PathComponent {
    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) {
        ts.Validate(typeof(FOp_SetDashLinePattern));
        FOp_SetDashLinePattern.Execute(rc, "[1] 1");
    }
}
