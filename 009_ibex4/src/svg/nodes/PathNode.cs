/*
 * Represents an SVG path element for marker placement. The path geometry is built once from this
 * node by PathNodeWriter and cached, and each marker query calls BuildGraphicsPath first so the
 * cache is filled before it is read. Placement points are handed off to the built path, and the
 * caller gets null when the path is empty. The two orient-angle methods pick a pair of parts that
 * carry a final point: the last two for the end angle and the first two for the start angle. They
 * pass the earlier point first to the inherited getAngleFrom2Points, and every failure is logged
 * and yields an angle of 0.
 */
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.svg.nodewriters;
using ibex4.svg.paths;
using SixLabors.ImageSharp;
using ibex4.svg.nodes;

namespace ibex4.svg.nodes
{
    internal class PathNode : FSvgNode, IMarkerHost
    {
        /// <summary>
        /// Filled lazily by BuildGraphicsPath; no method here clears it, so the path is built at
        /// most once per node.
        /// </summary>
        private FIbexGraphicsPath m_GraphicsPath = null;

        private void BuildGraphicsPath()
        {
            if (m_GraphicsPath == null)
            {
                // The writer is passed null for its first argument and this node as the source of
                // the path data.
                m_GraphicsPath = new PathNodeWriter().GetGraphicsPath(null, this);
            }
        }

        public override string getTypeName()
        {
            return "path";
        }

        //ISVGMarkerHost interface
        public SvgPoint getMarkerPlacementPoint(FRenderingContext rc, ESVGMarkerPosition position)
        {
            BuildGraphicsPath();
            // An empty path has no point to place a marker on, so the caller receives null.
            if (m_GraphicsPath.empty())
            {
                return null;
            }

            return m_GraphicsPath.getMarkerPlacementPoint(position);
        }

        //ISVGMarkerHost interface
        public float getOrientEndAngle()
        {
            BuildGraphicsPath();
            // Fewer than two entries cannot define a direction, so the angle falls back to 0.
            if (m_GraphicsPath.size() < 2)
            {
                Logger.getLogger().info("getOrientEndAngle failed, path has < 2 points");
                return 0;
            }

            // Scanning from the end, the first part with a final point becomes igfp_current and
            // the next one found becomes igfp_final; close-path parts and parts without a final
            // point are passed over. For MoveTo(0,0), LineTo(5,0), LineTo(5,5), ClosePath this
            // gives igfp_current = LineTo(5,5) and igfp_final = LineTo(5,0).
            ExtendedList<GPPart> al = m_GraphicsPath.getParts();
            IGetFinalPoint igfp_current = null;
            IGetFinalPoint igfp_final = null;

            // get the interesting end points, move backwards from end of path.
            for (int i = al.size() - 1; i >= 0; i--)
            {
                GPPart gpp = al.getAt(i);
                if (gpp is GPClosePath)
                {
                    continue;
                }

                if (!(gpp is IGetFinalPoint))
                {
                    continue;
                }

                if (igfp_current == null)
                {
                    igfp_current = (IGetFinalPoint)gpp;
                    continue;
                }

                igfp_final = (IGetFinalPoint)gpp;
                break;
            }

            if (igfp_current == null || igfp_final == null)
            {
                Logger.getLogger().info("getOrientEndAngle failed, could not get 2 points");
                return 0;
            }

            // final_point holds the last point of the path and current_point the one before it, so
            // the angle is taken from the next-to-last point towards the last.
            SvgPoint final_point = igfp_current.getFinalPoint();
            SvgPoint current_point = igfp_final.getFinalPoint();
            if (final_point == null || current_point == null)
            {
                Logger.getLogger().info("getOrientEndAngle failed, could not get x/y for 2 points");
                return 0;
            }

            return getAngleFrom2Points(current_point, final_point);
        }

        //ISVGMarkerHost interface
        public float getOrientStartAngle()
        {
            BuildGraphicsPath();
            if (m_GraphicsPath.size() < 2)
            {
                Logger.getLogger().info("getOrientStartAngle failed, path has < 2 points");
                return 0;
            }

            // Scanning forwards, the first two parts with a final point are taken, and a
            // close-path part fails the interface test and is skipped. For MoveTo(0,0),
            // LineTo(5,0) this gives final_point (0,0) and current_point (5,0), passed to the
            // angle helper in that order.
            ExtendedList<GPPart> al = m_GraphicsPath.getParts();
            IGetFinalPoint igfp_current = null;
            IGetFinalPoint igfp_final = null;

            // get the interesting end points, move forwards from start of path.
            for (int i = 0; i < al.size(); i++)
            {
                GPPart gpp = al.getAt(i);
                if (!(gpp is IGetFinalPoint))
                {
                    continue;
                }

                if (igfp_current == null)
                {
                    igfp_current = (IGetFinalPoint)gpp;
                    continue;
                }

                igfp_final = (IGetFinalPoint)gpp;
                break;
            }

            if (igfp_current == null || igfp_final == null)
            {
                Logger.getLogger().info("getOrientStartAngle failed, could not get 2 points");
                return 0;
            }

            SvgPoint final_point = igfp_current.getFinalPoint();
            SvgPoint current_point = igfp_final.getFinalPoint();
            if (final_point == null || current_point == null)
            {
                Logger.getLogger().info("getOrientStartAngle failed, could not get x/y for 2 points");
                return 0;
            }

            return getAngleFrom2Points(final_point, current_point);
        }

        public override bool getSupportsTransform()
        {
            return true;
        }
    }
}
