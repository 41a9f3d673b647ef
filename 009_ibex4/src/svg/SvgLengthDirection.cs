/*
 * Which dimension an SVG length refers to: vertical, horizontal, or the viewport.
 */
namespace ibex4.svg
{
    enum SvgLengthDirection
    {
        Vertical,
        Horizontal,
        Viewport
    }
}
