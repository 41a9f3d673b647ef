/*
 * Turns individual SVG shape and text nodes into FIbexGraphicsPath objects. Each writer overrides
 * GetGraphicsPath, reads the geometry attributes it needs from the node and emits absolute move,
 * line, curve or shape commands into a fresh path that it returns. The rendering context is used
 * only for text. Polygon reuses the polyline parser and differs only by closing the path, and
 * TextChunk just groups tspan nodes.
 */
using System;
using ibex4.svg.nodes;
using ibex4.renderer;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.svg.paths;
using ibex4.utils;
using ibex4.regularex;
using ibex4.utils.helpers;
using ibex4.utils.curves;

namespace ibex4.svg.nodewriters
{
    class TextChunk
    {
        public ExtendedList<TSpanNode> tspans = new ExtendedList<TSpanNode>();
    }

    class CircleNodeWriter : FNodeWriter
    {
        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            FIbexGraphicsPath path = new FIbexGraphicsPath();
            // The radius is read as an attribute object and converted with getFloat, while the
            // centre getters go straight to circle.
            float radius = node.getR().getFloat();

            path.circle(node.getCX(), node.getCY(), radius);
            return path;
        }
    }

    class LineNodeWriter : FNodeWriter
    {
        /*<path d="M 5 60 L 180 100"/>*/
        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            FIbexGraphicsPath path = new FIbexGraphicsPath();

            float x1 = node.getX1();
            float x2 = node.getX2();
            float y1 = node.getY1();
            float y2 = node.getY2();

            // Both points are absolute, giving one straight segment from (x1,y1) to (x2,y2).
            path.moveTo(x1, y1, MoveType.Absolute);
            path.lineTo(x2, y2, MoveType.Absolute);

            return path;
        }
    }

    class RectNodeWriter : FNodeWriter
    {
        /*x
        The x-axis coordinate of the side of the rect element.

        y
        The y-axis coordinate of the side of the rect element.

        width
        The width of the rect element.

        height
        The height of the rect element.

        rx
        For rounded rect elements, the x-axis radius of the ellipse used to round off the corners of the rect element.

        ry
        For rounded rect elements, the y-axis radius of the ellipse used to round off the corners of the rect element.*/

        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            FIbexGraphicsPath path = new FIbexGraphicsPath();

            float x = node.getX();
            float y = node.getY();
            float rx = node.getRX();
            float ry = node.getRY();
            float width = node.getWidth();
            float height = node.getHeight();

            // Each corner gets a start point, an end point and control points from
            // Bezier.calculateControlPoints. The flag alternates false, true, false, true around
            // the corners, and the radius passed is always rx, with ry used only to place the
            // points.
            SvgPoint tr1s, tr1e;
            BezierResultF cp;

            tr1s = new SvgPoint(x + width - rx, y);
            tr1e = new SvgPoint(x + width, y + ry);
            cp = Bezier.calculateControlPoints(false, tr1s, tr1e, rx);

            SvgPoint tr2s, tr2e;
            BezierResultF cp2;

            tr2s = new SvgPoint(x + width, y + height - ry);
            tr2e = new SvgPoint(x + width - rx, y + height);
            cp2 = Bezier.calculateControlPoints(true, tr2s, tr2e, rx);

            SvgPoint brs, bre;
            BezierResultF brc;

            brs = new SvgPoint(x + rx, y + height);
            bre = new SvgPoint(x, y + height - ry);
            brc = Bezier.calculateControlPoints(false, brs, bre, rx);

            SvgPoint bls, ble;
            BezierResultF blc;

            bls = new SvgPoint(x, y + ry);
            ble = new SvgPoint(x + rx, y);
            blc = Bezier.calculateControlPoints(true, bls, ble, rx);

            // Top edge first, then right, bottom and left: with x=0, y=0, width=100, height=50 and
            // rx=ry=10 the path moves to (10,0), lines to (90,0), curves to (100,10), lines to
            // (100,40), curves to (90,50), lines to (10,50), curves to (0,40), lines to (0,10) and
            // curves back to (10,0). With rx and ry at 0, each curve starts and ends on the same
            // corner point.
            path
                .moveTo(x + rx, y, MoveType.Absolute)
                .lineTo(x + width - rx, y, MoveType.Absolute)
                .curveToCubic(new SvgPoint(x + width, y + ry), cp.control1, cp.control2)
                .lineTo(x + width, y + height - ry, MoveType.Absolute)
                .curveToCubic(new SvgPoint(x + width - rx, y + height), cp2.control1, cp2.control2)
                .lineTo(x + rx, y + height, MoveType.Absolute)
                .curveToCubic(new SvgPoint(x, y + height - ry), brc.control1, brc.control2)
                .lineTo(x, y + ry, MoveType.Absolute)
                .curveToCubic(new SvgPoint(x + rx, y), blc.control1, blc.control2)
                .closePath();

            return path;
        }
    }

    class EllipseNodeWriter : FNodeWriter
    {
        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            FIbexGraphicsPath path = new FIbexGraphicsPath();
            // The ellipse gets 0,0 as its first pair and the centre as its last pair, and the
            // centre is also passed to setPreTranslate.
            path.ellipse(0, 0, node.getRX(), node.getRY(), node.getCX(), node.getCY());
            path.setPreTranslate(node.getCX(), node.getCY());
            return path;
        }
    }

    class PolylineNodeWriter : FNodeWriter
    {
        /// <summary>
        /// Overridden by PolygonNodeWriter to close the shape, while polylines stay open.
        /// </summary>
        protected virtual bool getClosePath()
        {
            return false;
        }

        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            FIbexGraphicsPath path = new FIbexGraphicsPath();
            string points = node.getString("points");

            // A missing or whitespace-only points attribute yields an empty path rather than an
            // error.
            if (points == null)
            {
                return path;
            }

            points = points.Trim();

            if (points == null
                || points.Length < 1)
            {
                return path;
            }

            /*
            x1 y1, x2 y2
            */

            string[] xy = RegexWrapper.getTokens(points);

            // Coordinates come in x,y pairs, so an odd token count throws before any command is
            // added.
            if (xy.Length % 2 == 1)
            {
                throw new IbexSvgException("points attribute, cannot even number of values");
            }

            bool first = true;

            for (int i = 0; i < xy.Length; i += 2)
            {
                string x = xy[i];
                string y = xy[i + 1];

                // An empty token inside the list also throws, and the message quotes the whole
                // trimmed attribute.
                if (x.Length == 0 || y.Length == 0)
                {
                    throw new IbexSvgException("points attribute, cannot read values from \"" + points + "\"");
                }

                // The first pair starts the path and each later pair draws an absolute line, so
                // tokens 10 20 30 40 50 60 give moveTo(10,20), lineTo(30,40), lineTo(50,60).
                if (first)
                {
                    path.moveTo(SvgRect.parseToFloat(x), SvgRect.parseToFloat(y), MoveType.Absolute);
                    first = false;
                    continue;
                }

                path.lineTo(SvgRect.parseToFloat(x), SvgRect.parseToFloat(y), MoveType.Absolute);
            }

            // Only PolygonNodeWriter reaches closePath, after all points are added.
            if (getClosePath())
            {
                path.closePath();
            }

            return path;
        }
    }

    class PolygonNodeWriter : PolylineNodeWriter
    {
        protected override bool getClosePath()
        {
            return true;
        }
    }

    class TSpanNodeWriter : FNodeWriter
    {
        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            FIbexGraphicsPath path = new FIbexGraphicsPath();

            // Nodes that are not TSpanNode get an empty path instead of an exception.
            if (!(node is TSpanNode))
            {
                return path;
            }

            TSpanNode node2 = (TSpanNode)node;
            string buff = node2.getBuffer();

            // A null or empty text buffer also yields an empty path and skips the inherited
            // lookups.
            if (!(buff == null || buff.Length == 0))
            {
                SvgPoint p = node2.getInsertionPoint();

                // Without an insertion point, the text is placed at a default-constructed
                // SvgPoint.
                if (p == null)
                {
                    p = new SvgPoint();
                }

                // text-decoration is looked up through ancestors and falls back to none before it
                // is passed along with the text.
                string textDecoration = node.getStringInherited("text-decoration", "none");
                path.addText(rc, node, p.x, p.y, buff, false, textDecoration);
            }

            return path;
        }
    }
}
