/*
 * Whether SVG coordinates are absolute or relative to the current point.
 */
namespace ibex4.svg.paths
{
    enum MoveType { Absolute, Relative };

}
