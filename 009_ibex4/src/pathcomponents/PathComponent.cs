using ibex4.logical;
using ibex4.renderer;
using ibex4.destinations.pdf;
namespace ibex4.pathcomponents;

/// <summary>
/// One drawing step of a vector path. Steps run in order against the text state and rendering
/// context.
/// </summary>
abstract class PathComponent {

    /// <summary>
    /// Execute a path element. The current point should be set to at end of the operation if the operation is a moveTo, lineTo, or curveTo.
    /// </summary>
    public abstract void Execute(FRenderingContext rc, FPointPath path, FTextState ts);

}
