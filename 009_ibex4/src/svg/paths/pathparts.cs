/*
 * Defines the parts a graphics path is made of and how each one widens a shared bounding box.
 * Callers pass the same two SvgPoint objects to every part in turn, with first set to true only
 * for the first part, and each part either sets or enlarges the corners in place. Move, line,
 * curve and arc parts also expose their end point through IGetFinalPoint, which the marker
 * orientation code reads. Close-path and text parts leave the box untouched.
 */
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.svg.nodes;
using ibex4.svg.properties;
using System;

namespace ibex4.svg.paths
{
    internal abstract class GPPart
    {
        // the first call (first == true) initializes top_left and bottom_right,
        // later calls extend them to include this part.
        public abstract void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first);
    }

    /// <summary>
    /// Curve segment stored as a start point, an end point and two control points.
    /// </summary>
    internal class GPCurveTo : GPPoint, IGetFinalPoint
    {
        public float start_x;
        public float start_y;
        public SvgPoint end;
        public float x1;
        public float y1;
        public float x2;
        public float y2;

        public GPCurveTo(float astart_x, float astart_y, float aend_x, float aend_y, float ax1, float ay1, float ax2, float ay2)
        {
            this.start_x = astart_x;
            this.start_y = astart_y;
            this.end = new SvgPoint(aend_x, aend_y);
            this.x1 = ax1;
            this.y1 = ay1;
            this.x2 = ax2;
            this.y2 = ay2;
        }

        /// <summary>
        /// Keeps aend as the end point and copies the other three points into separate floats.
        /// </summary>
        public GPCurveTo(SvgPoint astart, SvgPoint aend, SvgPoint control1, SvgPoint control2)
        {
            this.start_x = astart.x;
            this.start_y = astart.y;
            this.end = aend;
            this.x1 = control1.x;
            this.y1 = control1.y;
            this.x2 = control2.x;
            this.y2 = control2.y;
        }

        /// <summary>
        /// Only the start and end points enter the box; the control points are not used. Start
        /// (0,0) and end (10,5) give x from 0 to 10 and y from 0 to 5, whatever the control points
        /// are.
        /// </summary>
        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
            float inner_top_left_x = (float)Math.Min(start_x, end.x);
            float inner_width = (float)Math.Abs(start_x - end.x);
            float inner_top_left_y = (float)Math.Min(start_y, end.y);
            float inner_height = (float)Math.Abs(start_y - end.y);

            if (first)
            {
                top_left.x = inner_top_left_x;
                top_left.y = inner_top_left_y;
                bottom_right.x = inner_top_left_x + inner_width;
                bottom_right.y = inner_top_left_y + inner_height;
            }
            else
            {
                // Later calls only grow the box through Min and Max and never shrink it.
                top_left.x = Math.Min(top_left.x, inner_top_left_x);
                top_left.y = Math.Min(top_left.y, inner_top_left_y);
                bottom_right.x = Math.Max(bottom_right.x, inner_top_left_x + inner_width);
                bottom_right.y = Math.Max(bottom_right.y, inner_top_left_y + inner_height);
            }
        }

        public SvgPoint getFinalPoint()
        {
            return end;
        }
    }

    /// <summary>
    /// Elliptic arc segment that keeps its radii, rotation, both flags and both end points; the
    /// rotation and flags play no part in the box.
    /// </summary>
    internal class GPEllipticArcTo : GPPoint, IGetFinalPoint
    {
        public float rx;
        public float ry;
        public float x_axis_rotation;
        public bool large_arc_flag;
        public bool sweep_flag;
        public SvgPoint start;
        public SvgPoint end;

        public GPEllipticArcTo(SvgPoint astart, float arx, float ary, float ax_axis_rotation, bool alarge_arc_flag, bool asweep_flag, SvgPoint aend)
        {
            rx = arx;
            ry = ary;
            x_axis_rotation = ax_axis_rotation;
            large_arc_flag = alarge_arc_flag;
            sweep_flag = asweep_flag;
            start = astart;
            end = aend;
        }

        public SvgPoint getFinalPoint()
        {
            return end;
        }

        /// <summary>
        /// The box is anchored at the smaller start/end corner and extended by the larger of rx and
        /// ry or the span between the endpoints. For example, start (0,0), end (10,0) with rx=5 gives an
        /// x range of 0 to 10.
        /// </summary>
        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
            float inner_top_left_x = System.Math.Min(start.x, end.x);
            float inner_width = System.Math.Max(rx, System.Math.Abs(start.x - end.x));
            float inner_top_left_y = System.Math.Min(start.y, end.y);
            float inner_height = System.Math.Max(ry, System.Math.Abs(start.y - end.y));

            if (first)
            {
                top_left.x = inner_top_left_x;
                top_left.y = inner_top_left_y;
                bottom_right.x = inner_top_left_x + inner_width;
                bottom_right.y = inner_top_left_y + inner_height;
            }
            else
            {
                top_left.x = System.Math.Min(top_left.x, inner_top_left_x);
                top_left.y = System.Math.Min(top_left.y, inner_top_left_y);
                bottom_right.x = System.Math.Max(bottom_right.x, inner_top_left_x + inner_width);
                bottom_right.y = System.Math.Max(bottom_right.y, inner_top_left_y + inner_height);
            }
        }
    }

    /// <summary>
    /// Common base for parts positioned along the path; it adds no members.
    /// </summary>
    internal abstract class GPPoint : GPPart
    {
    }

    /// <summary>
    /// Base for parts located at a single point, which serves both as the final point and as the
    /// whole extent of the part.
    /// </summary>
    internal abstract class GPSimplePoint : GPPoint, IGetFinalPoint
    {
        public float x;
        public float y;

        /// <summary>
        /// Each call builds a new point from x and y, so changing the returned point does not move
        /// the part.
        /// </summary>
        public SvgPoint getFinalPoint()
        {
            return new SvgPoint(x, y);
        }

        /// <summary>
        /// On the first call the box collapses to this single point, so a path starting with
        /// MoveTo(3,4) begins with both corners at (3,4).
        /// </summary>
        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
            if (first)
            {
                top_left.x = x;
                top_left.y = y;
                bottom_right.x = x;
                bottom_right.y = y;
            }
            else
            {
                top_left.x = System.Math.Min(top_left.x, x);
                top_left.y = System.Math.Min(top_left.y, y);
                bottom_right.x = System.Math.Max(bottom_right.x, x);
                bottom_right.y = System.Math.Max(bottom_right.y, y);
            }
        }
    }

    /// <summary>
    /// Start of a subpath; it counts like any other point for the box and for marker angles.
    /// </summary>
    internal class GPMoveTo : GPSimplePoint
    {
        public GPMoveTo(float ax, float ay)
        {
            this.x = ax;
            this.y = ay;
        }
    }

    internal class GPLineTo : GPSimplePoint
    {
        public GPLineTo(float ax, float ay)
        {
            this.x = ax;
            this.y = ay;
        }
    }

    /// <summary>
    /// Closing part with no geometry of its own. It adds nothing to the box, and when called with
    /// first set to true it leaves both corners as they were.
    /// </summary>
    internal class GPClosePath : GPPart
    {
        /// <summary>
        /// Shared single instance; the class has no fields, so one object can serve every path.
        /// </summary>
        public static GPClosePath INSTANCE = new GPClosePath();
        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
        }
    }

    /// <summary>
    /// Rectangle given by its top-left corner and size. The box spans x to x + width and y to y +
    /// height, so (2,3) with size 4×5 covers (2,3) to (6,8).
    /// </summary>
    internal class GPRect : GPPart
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public GPRect(float ax, float ay, float awidth, float aheight)
        {
            this.x = ax;
            this.y = ay;
            this.width = awidth;
            this.height = aheight;
        }

        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
            if (first)
            {
                top_left.x = x;
                top_left.y = y;
                bottom_right.x = x + width;
                bottom_right.y = y + height;
            }
            else
            {
                top_left.x = Math.Min(top_left.x, x);
                top_left.y = Math.Min(top_left.y, y);
                bottom_right.x = Math.Max(bottom_right.x, x + width);
                bottom_right.y = Math.Max(bottom_right.y, y + height);
            }
        }
    }

    /// <summary>
    /// Circle whose box reaches r from the centre in each direction, so centre (10,10) with r 3
    /// spans (7,7) to (13,13).
    /// </summary>
    internal class GPCircle : GPPart
    {
        public float cx;
        public float cy;
        public float r;

        public GPCircle(float acx, float acy, float ar)
        {
            this.cx = acx;
            this.cy = acy;
            this.r = ar;
        }

        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
            if (first)
            {
                top_left.x = cx - r;
                top_left.y = cy - r;
                bottom_right.x = cx + r;
                bottom_right.y = cy + r;
            }
            else
            {
                top_left.x = System.Math.Min(top_left.x, cx - r);
                top_left.y = System.Math.Min(top_left.y, cy - r);
                bottom_right.x = System.Math.Max(bottom_right.x, cx + r);
                bottom_right.y = System.Math.Max(bottom_right.y, cy + r);
            }
        }
    }

    /// <summary>
    /// Ellipse whose width and height are applied as distances from the centre in each direction,
    /// so cx 10 with width 4 gives x from 6 to 14. The pre-translate offsets do not enter the box.
    /// </summary>
    internal class GPEllipse : GPPart
    {
        public float cx;
        public float cy;
        public float width;
        public float height;
        public float pre_translate_x;
        public float pre_translate_y;

        public GPEllipse(float acx, float acy, float awidth, float aheight, float apre_translate_x, float apre_translate_y)
        {
            this.cx = acx;
            this.cy = acy;
            this.width = awidth;
            this.height = aheight;
            this.pre_translate_x = apre_translate_x;
            this.pre_translate_y = apre_translate_y;
        }

        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
            if (first)
            {
                top_left.x = cx - width;
                top_left.y = cy - height;
                bottom_right.x = cx + width;
                bottom_right.y = cy + height;
            }
            else
            {
                top_left.x = System.Math.Min(top_left.x, cx - width);
                top_left.y = System.Math.Min(top_left.y, cy - height);
                bottom_right.x = System.Math.Max(bottom_right.x, cx + width);
                bottom_right.y = System.Math.Max(bottom_right.y, cy + height);
            }
        }
    }

    /// <summary>
    /// Text run placed at (x, y) with its characters, decoration and a pixel length set later
    /// through setLen; it contributes nothing to the bounding box.
    /// </summary>
    internal class GPText : GPPart
    {
        private float x;
        private float y;
        public string buffer;
        private float length_px;
        private string decoration;
        public NumericProperty forced_length;
        public float unforced_length;

        public GPText(float ax, float ay, string buff, string deco)
        {
            this.x = ax;
            this.y = ay;
            this.buffer = buff;
            this.decoration = deco;
        }

        public void setLen(float alen)
        {
            this.length_px = alen;
        }

        public float getLen()
        {
            return length_px;
        }

        public string getDecoration()
        {
            return decoration;
        }

        public override void getContainingRect(SvgPoint top_left, SvgPoint bottom_right, bool first)
        {
        }

        public float getX()
        {
            return x;
        }

        public float getY()
        {
            return y;
        }

        public String getBuffer()
        {
            return buffer;
        }
    }
}
