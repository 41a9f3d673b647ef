/*
 * Computes the two inner control points of a cubic Bézier segment that bends a corner of the given
 * radius between a start and an end point, once for integer logical coordinates and once for float
 * SVG coordinates. Both overloads run the same steps. They swap the endpoints for a
 * counterclockwise arc, offset the start by fixed multiples of the radius, and flip an offset's
 * sign when it would leave the span between the endpoints. Finally they assign the points so that
 * control1 sits next to the caller's start.
 */
using ibex4.logical;
using ibex4.svg;
using System;

namespace ibex4.utils.curves;

internal class BezierResult
{
    public XY control1 = new();
    public XY control2 = new();
}

internal class BezierResultF
{
    public SvgPoint control1 = new();
    public SvgPoint control2 = new();
}

internal class Bezier
{
    private Bezier()
    {
    }

    public static BezierResult calculateControlPoints(
        bool clockwise,
        XY start,
        XY end,
        int radius)
    {
        var result = new BezierResult();

        double start_x = start.ax;
        double start_y = start.ay;
        double end_x = end.ax;
        double end_y = end.ay;
        if (clockwise == false)
        {
            start_x = end.ax;
            start_y = end.ay;
            end_x = start.ax;
            end_y = start.ay;
        }

        var a = start_x;
        double x2;
        var b = end_y;
        double r = radius;
        var root2 = Math.Sqrt(2);
        // delta_x is about -0.448·r and delta_y below is about 0.552·r; with radius 10 these are
        // -4.48 and 5.52.
        var delta_x = r * (4 * root2 - 7) / 3;
        x2 = delta_x + start_x;
        var t = Math.Max(start_x, end_x);
        // An offset that lands outside the span between the two endpoints is mirrored to the other
        // side of start_x. Example: start (0,0), end (10,10), radius 10, clockwise gives x2 =
        // -4.48, which is outside [0,10], so it becomes 4.48.
        if (!(Math.Min(start_x, end_x) <= x2) || !(x2 <= t))
            x2 = -delta_x + start_x;

        var delta_y = 4 * r * (root2 - 1) / 3;
        double y1;
        y1 = delta_y + start_y;
        var u = Math.Max(start_y, end_y);
        if (!(Math.Min(start_y, end_y) <= y1) || !(y1 <= u))
            y1 = -delta_y + start_y;

        result.control1 = new XY();
        result.control2 = new XY();
        // Continuing the example, the int casts truncate, so control1 = (0,5) and control2 =
        // (4,10). For counterclockwise the roles are swapped back, so control1 still lies next to
        // the caller's start.
        if (clockwise)
        {
            result.control1.ax = (int)a;
            result.control1.ay = (int)y1;
            result.control2.ax = (int)x2;
            result.control2.ay = (int)b;
        }
        else
        {
            result.control2.ax = (int)a;
            result.control2.ay = (int)y1;
            result.control1.ax = (int)x2;
            result.control1.ay = (int)b;
        }

        return result;
    }

    /// <summary>
    /// Same computation as the integer overload but kept in float with no truncation, so the
    /// example yields (0,5.52) and (4.48,10).
    /// </summary>
    public static BezierResultF calculateControlPoints(
        bool clockwise,
        SvgPoint start,
        SvgPoint end,
        float radius)
    {
        var result = new BezierResultF();

        var start_x = start.x;
        var start_y = start.y;
        var end_x = end.x;
        var end_y = end.y;
        if (!clockwise)
        {
            start_x = end.x;
            start_y = end.y;
            end_x = start.x;
            end_y = start.y;
        }

        var a = start_x;
        float x2;
        var b = end_y;
        var r = radius;
        var root2 = Math.Sqrt(2);
        var delta_x = (float)(r * (4 * root2 - 7)) / 3;
        x2 = delta_x + start_x;
        var t = Math.Max(start_x, end_x);
        if (!(Math.Min(start_x, end_x) <= x2) || !(x2 <= t))
            x2 = -delta_x + start_x;

        var delta_y = (float)(4 * r * (root2 - 1)) / 3;
        float y1;
        y1 = delta_y + start_y;
        var u = Math.Max(start_y, end_y);
        if (!(Math.Min(start_y, end_y) <= y1) || !(y1 <= u))
            y1 = -delta_y + start_y;

        result.control1 = new SvgPoint();
        result.control2 = new SvgPoint();
        if (clockwise)
        {
            result.control1.x = a;
            result.control1.y = y1;
            result.control2.x = x2;
            result.control2.y = b;
        }
        else
        {
            result.control2.x = a;
            result.control2.y = y1;
            result.control1.x = x2;
            result.control1.y = b;
        }

        return result;
    }
}
