/*
 * Pairs an inline word node with a list of markers; both fields stay null until they are assigned.
 */
using ibex4.logical;

namespace ibex4.formattingobjects
{
    using ibex4.formattingobjects.inline;
    using ibex4.renderer;

internal class MarkerPosition
{
    public MarkerPosition() { }
    public FInlineLevelNode word;
    public ExtendedList<object> precedding_markers;
}
}
