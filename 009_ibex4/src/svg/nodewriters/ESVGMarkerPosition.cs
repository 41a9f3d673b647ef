/*
 * Where an SVG marker sits on a path: start, middle, or end.
 */
namespace ibex4.svg.nodewriters
{
    internal enum ESVGMarkerPosition
    {
        Start,
        Middle,
        End
    }
}
