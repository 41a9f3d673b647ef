/*
 * Stores inner and outer edge positions and four corner radii, with no logic.
 */
namespace ibex4.utils;

class Corners
{
    public int InnerTop, inner_left, inner_bottom, inner_right;
    public int OuterTop, outer_left, outer_bottom, outer_right;
    public int radius_top_left, radius_top_right, radius_bottom_left, radius_bottom_right;
}
