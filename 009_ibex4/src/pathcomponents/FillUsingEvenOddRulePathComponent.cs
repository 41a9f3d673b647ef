/*
 * Path step that fills the current path, using the even-odd rule to decide the interior.
 */
using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

class FillUsingEvenOddRulePathComponent : PathComponent {
    public override void Execute(FRenderingContext rc, FPointPath path, FTextState ts) { ts.fillUsingEvenOddRule(rc); }
}
