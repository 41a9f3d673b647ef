/*
 * An SVG shape that carries markers. It gives the point for a start, middle or end marker and the
 * orientation angles at its two ends.
 */
using ibex4.renderer;
using ibex4.svg.nodewriters;

namespace ibex4.svg.nodes
{
    internal interface IMarkerHost
    {
        SvgPoint getMarkerPlacementPoint
            (FRenderingContext rc, ESVGMarkerPosition position);

        float getOrientEndAngle();
        float getOrientStartAngle();
    }
}
