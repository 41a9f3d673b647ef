/*
 * Renders one parsed SVG node through an FSvgRenderer and serves as the base for the other node
 * writers. Write pushes the node's transform and any clips, counting each push in m_pop_count. It
 * then paints the node's own body, writes the children through NodeWriterFactory, and pops as many
 * times as it pushed. WriteBody paints only on the pass whose z_index matches the node: it fills
 * and strokes the path from the overridable GetGraphicsPath, then draws markers for marker hosts.
 * paintMarker builds its own stack of transforms (translate, rotate, scale, viewbox fit, reference
 * offset), draws the marker's children and unwinds that stack before returning.
 */
using ibex4.creation;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.svg.brushes;
using ibex4.svg.nodes;
using ibex4.svg.paths;
using ibex4.svg.pens;
using ibex4.svg.properties;

namespace ibex4.svg.nodewriters
{

    /// <summary>
    /// Subclasses override Write, WriteChildren or GetGraphicsPath. WriteBody, clip and paintMarker
    /// are shared by all of them.
    /// </summary>
    internal abstract class FNodeWriter
    {
        
        /// <summary>
        /// Counts pushes (transforms and clips) that still need a matching pop. Write drains it
        /// back to zero before returning. It is an instance field, so it holds its value between
        /// calls on the same writer object.
        /// </summary>
        protected int m_pop_count = 0;

        /// <summary>
        /// Write the node to the document
        /// </summary>
        /// <param name="rend">The renderer</param>
        /// <param name="node">The node</param>
        /// <param name="z_index">The z-index of the node - controls the order of writing</param>
        /// <param name="first_pass">True if a lone TSpanNode is being rendered. It needs slightly different treatment if
        /// it is written on its own...</param>
        public virtual void Write(FSvgRenderer rend, FSvgNode node, int z_index, bool first_pass)
        {
            // The transform is pushed before clip runs, so any clip pushed next is set up after
            // the node's transform is already in force.
            if(node.getSupportsTransform())
            {
                // pushTransform returns how many pushes it made, and that many pops are owed.
                m_pop_count += rend.pushTransform(node);
            }
            // Adds 0, 1 or 2, depending on which clips apply (see clip).
            m_pop_count += clip(rend, node);
            // The body is written before the children, so the children are emitted after the
            // node's own fill and stroke.
            WriteBody(rend, node, z_index);
            // The same z_index is passed down, so each child decides on its own whether it paints
            // on this pass.
            WriteChildren(rend, node, z_index, first_pass);

            // The pops come after the children, so the node's transform and clips stay active for
            // the whole subtree.
            while (m_pop_count > 0)
            {
                rend.popTransform(node);
                m_pop_count--;
            }
        }

        /// <summary>
        /// Only the exact values "hidden" and "none" hide the node. A null or any other value
        /// counts as visible, because Equals on a literal returns false for null.
        /// </summary>
        protected bool getIsHidden(FSvgNode node)
        {
            string visibility = node.getString("visibility");
            string display = node.getString("display");
            return "hidden".Equals(visibility)
                    || "none".Equals(display);
        }

        protected IbexPen getStandardPen(FSvgNode node)
        {
            // The pen is built from the stroke and stroke-opacity properties. WriteBody skips
            // stroking when this returns null.
            return PenFactory.make(node, "stroke", "stroke-opacity");
        }

        protected IIbexBrush getStandardBrush(FSvgNode node)
        {
            // The brush is built from the fill and fill-opacity properties. WriteBody skips
            // filling when this returns null.
            return BrushFactory.make(node, Svg.Fill, Svg.FillOpacity);
        }

        /// <summary>
        /// Get a graphics path for the node.
        /// </summary>
        /// <param name="rc">The rendering context</param>
        /// <param name="node">The node from which to retrieve a path.</param>
        /// <returns>The initial graphics path of the node in mps coordinates.</returns>
        public virtual FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node)
        {
            // For GNodeWriter and ANodeWriter instances, returning null makes WriteBody skip fill
            // and stroke. Other writers get an empty path unless they override this method.
            if(this is GNodeWriter || this is ANodeWriter)
            {
                return null;
            }
            return new FIbexGraphicsPath();
        }

        /// <summary>
        /// Paints only the node itself, never its children. Each early return below skips fill,
        /// stroke and markers together.
        /// </summary>
        public void WriteBody(FSvgRenderer SvgRenderer, FSvgNode node, int z_index)
        {
            FRenderingContext rc = SvgRenderer.getRC();

            // Children of a clipPath are never painted here. Their outlines are consumed by clip()
            // through appendPoints instead.
            if (node.getParentNode() is ClipPathNode)
            {
                return;
            }
            // On every pass except the matching one, the body is skipped. Write still visits the
            // children, which apply their own check.
            if (node.getZIndex() != z_index)
            {
                return;
            }

            // Hidden nodes lose their body here, but Write still writes their children.
            if (getIsHidden(node))
            {
                return;
            }


            // A null path means there is nothing to fill or stroke. Markers are still considered
            // below.
            FIbexGraphicsPath path = GetGraphicsPath(rc, node);
            if (path != null)
            {
                // LineNode is never filled, only stroked.
                if( !(node is LineNode) )
                {
                    IIbexBrush b = getStandardBrush(node);
                    if (b != null)
                    {
                        // The last argument tells the renderer whether the node is a text span.
                        SvgRenderer.FillPath(node, b, path, node is TSpanNode);
                    }
                }
                IbexPen p = getStandardPen(node);
                if (p != null)
                {
                    // The stroke is applied after the fill, so it is drawn over the filled area.
                    SvgRenderer.strokePath(node, p, path, node is TSpanNode);
                }
            }
            // Markers come after fill and stroke, so they are drawn on top of the shape.
            if (node is IMarkerHost)
            {
                write_Markers(SvgRenderer, node, z_index);
            }
        }

        public virtual void WriteChildren(FSvgRenderer rend, FSvgNode node, int z_index, bool first_pass)
        {
            if (node.getSupportsChildren())
            {
                // The children are dispatched through the factory, which picks a writer for each
                // child and forwards z_index and first_pass unchanged.
                NodeWriterFactory.write(rend, node.getChildren(), z_index, first_pass);
            }
        }

        /// <summary>
        /// Returns the number of clip pushes made, which the caller adds to its pop count. There
        /// are two independent sources: an overflow rectangle for svg, marker, symbol and pattern
        /// nodes, and a clip-path reference for graphics or container elements. A node can get
        /// both, giving 2.
        /// </summary>
        protected int clip(FSvgRenderer rend, FSvgNode node)
        {
            int count = 0;
            if ((node is SvgNode) || (node is MarkerNode) || (node is SymbolNode) || (node is PatternNode))
            {
                // A clip is set up only when overflow and the clip property are both present.
                string overflow_ = node.getString("overflow");
                ClipProperty clip = node.getClipProperty();
                if (overflow_ != null && clip != null)
                {
                    // Only "hidden" and "scroll" clip. "visible", "auto" and any other value leave
                    // the content unclipped.
                    switch (overflow_)
                    {
                        case "hidden":
                        case "scroll":
                            {
                                SvgRect r = SvgRect.Empty;
                                // An explicit clip rectangle wins. With clip:auto, only an svg
                                // node supplies a rectangle, its viewport. Other nodes keep
                                // SvgRect.Empty and get no overflow clip.
                                if (clip.getIsRect())
                                {
                                    r = clip.getRect();
                                }
                                else if (clip.getIsAuto())
                                {
                                    if (node is SvgNode)
                                    {
                                        r = (node as SvgNode).getViewport();
                                    }
                                    else if ((!(node is SvgNode)) && (!(node is SymbolNode)))
                                    {
                                        // not certain what to do here as user
                                        // agent id dependent...
                                    }
                                }

                                // SvgRect.Empty means no rectangle was found, so nothing is
                                // pushed.
                                if (r != SvgRect.Empty)
                                {
                                    count += rend.pushClip(r);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            if (node.getIsGraphicsElement() || node.getIsContainerElement())
            {
                ClipPathProperty clipPath = node.getClipPathProperty();
                if (clipPath != null && clipPath.getIsUri())
                {
                    string uri = clipPath.getUri();
                    // The clip-path URI is resolved in the document tree. If no clipPath is found,
                    // the node stays unclipped and nothing is logged.
                    ClipPathNode clipPathNode = node.getInfo().tree.findClipPath(uri);
                    if (clipPathNode != null)
                    {
                        ExtendedList<FSvgNode> children = clipPathNode.getChildren();
                        if (!ExtendedList<FSvgNode>.empty(children))
                        {
                            // The outlines of every child of the clipPath are appended into one
                            // path, which is pushed as a single clip.
                            FIbexGraphicsPath pp = new FIbexGraphicsPath();
                            foreach (FSvgNode child in children)
                            {
                                rend.appendPoints(pp, child);
                            }
                            if (node.getSupportsTransform())
                            {
                                count += rend.pushClip(pp);
                            }
                            else
                            {
                                count += rend.pushClip(pp);
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Resolves the start, mid and end marker URLs and paints each marker in that order. Null
        /// or "none" URLs are skipped. A URL that does not resolve logs a warning, and the
        /// remaining positions are still processed.
        /// </summary>
        private void write_Markers(FSvgRenderer rend, FSvgNode node, int z_index)
        {
            if (node == null || !(node is IMarkerHost))
            {
                return;
            }
            IMarkerHost host = (IMarkerHost)node;
            string marker_start = node.getMarkerStart().getUrl();
            string marker_mid = node.getMarkerMid().getUrl();
            string marker_end = node.getMarkerEnd().getUrl();

            string[] markers = { marker_start, marker_mid, marker_end };
            ESVGMarkerPosition[] positions = { ESVGMarkerPosition.Start, ESVGMarkerPosition.Middle, ESVGMarkerPosition.End };

            SvgInfo info = node.getInfo();
            // Without an info object or a tree, markers cannot be resolved, so none are drawn.
            if (info == null)
            {
                return;
            }
            if (info.tree == null)
            {
                return;
            }

            for (int j = 0; j < markers.Length; j++)
            {
                string marker_id = markers[j];
                if (marker_id != null && !"none".Equals(marker_id))
                {
                    MarkerNode m = info.tree.findMarker(marker_id);
                    if (m == null)
                    {
                        Logger.getLogger().warning("could not find marker for \"" + marker_id + "\"");
                    }
                    else
                    {
                        paintMarker(rend, (IMarkerHost)node, m, positions[j], z_index);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one marker at one position of the host. The transforms are stacked in a fixed
        /// order: translate to the placement point, rotate, scale by stroke width, fit the viewbox,
        /// then offset by minus refX and refY. This order lands the marker's reference point
        /// exactly on the vertex. Example: refX=refY=5, stroke width 2, no viewbox: the marker
        /// point (5,5) maps to local (0,0), is scaled by 2, rotated, and moved onto the vertex.
        /// </summary>
        public void paintMarker(FSvgRenderer rend, IMarkerHost host_node, MarkerNode marker_node, ESVGMarkerPosition start_mid_end, int z_index)
        {
            SvgPoint placement_position = host_node.getMarkerPlacementPoint(rend.getRC(), start_mid_end);

            // The host returns null when it has no point for this position, and then no marker is
            // drawn.
            if (placement_position == null)
            {
                return;
            }

            // This counter is local to the method and kept separate from m_pop_count, because
            // every push made for the marker is popped before the method returns.
            int pushCount = 0;

            // Step 0: Translate to the origin of the position attribute
            pushCount += rend.translateTransform(placement_position);

            // Step 1: Apply the orientation calculated from marker position/orient properties
            OrientProperty orientProperty = marker_node.getOrientProperty();
            // With orient "auto", only start and end positions take an angle from the host. A
            // middle marker keeps 0 degrees.
            float orient_angle_degrees = 0;
            if (orientProperty.getIsAuto())
            {
                if (start_mid_end == ESVGMarkerPosition.End)
                {
                    orient_angle_degrees = host_node.getOrientEndAngle();
                }
                else if (start_mid_end == ESVGMarkerPosition.Start)
                {
                    orient_angle_degrees = host_node.getOrientStartAngle();
                }
            }
            else
            {
                // A fixed orient uses its own angle for every position.
                orient_angle_degrees = orientProperty.getAngle();
            }

            SvgTransform t = new SvgTransform();
            t.setRotate(orient_angle_degrees);
            // The rotation is pushed even when the angle is 0, and it is counted like any other
            // push.
            pushCount += rend.pushTransform(t, marker_node);

            // step 2: Apply the marker-units attribute
            string marker_units = marker_node.getStringInherited("markerUnits", "strokeWidth");

            // markerUnits is inherited and defaults to "strokeWidth". Any other value, such as
            // userSpaceOnUse, skips the scale.
            if ("strokeWidth".Equals(marker_units))
            {
                float fa = ((FSvgNode)host_node).getStrokeWidth();
                // A near-zero stroke width is replaced by 1, so the marker is not scaled away to
                // nothing. Example: stroke-width 0 gives a scale of 1 and 1.
                if (System.Math.Abs(fa) < 0.00001)
                {
                    Logger.getLogger().info("host stroke width too small processing marker");
                    fa = 1;
                }

                pushCount += rend.scaleTransform(fa, fa);
            }

            SvgPoint ref1 = new SvgPoint();
            SvgPoint par = new SvgPoint();
            if (marker_node.getHasViewbox())
            {
                /* SVG 1.1 2.4:
         *   If neither the viewBox attribute nor the viewTarget attribute is
         *   specified, but the fragment identifier matches a 'view',
         *   'symbol', 'marker' or 'image' element that has a defined viewBox
         *   attribute, then the SVG user agent must synthesize values for the
         *   viewBox and viewTarget attributes (using the viewBox= and
         *   viewTarget= fragment identifier notation) that display the whole
         *   SVG document and apply this synthesized viewBox and viewTarget.
         */
                SvgViewbox viewbox = marker_node.getViewBox();

                float width = marker_node.getMarkerWidth();
                float height = marker_node.getMarkerHeight();


                // The viewbox is fitted into a rectangle at the origin with size markerWidth by
                // markerHeight, inside the rotated and scaled space.
                SvgRect markerContentArea = new SvgRect(0, 0, width, height);
                pushCount += rend.fitToViewbox(marker_node, markerContentArea, viewbox, ref1, par, true);
            }
            float refx = marker_node.getRefX();
            float refy = marker_node.getRefY();
            // This moves the marker's reference point to the origin, which the earlier translate
            // placed on the host vertex.
            pushCount += rend.translateTransformAndPush(-refx, -refy, "marker");

            FNodeWriter mw = NodeWriterFactory.GetWriter(marker_node);
            if (mw != null)
            {
                // Only the marker's children are written. Its own body is never painted, and
                // first_pass is false.
                mw.WriteChildren(rend, marker_node, z_index, false);
            }


            // Popping needs an FSvgNode, so the pushes are unwound only when the host is one.
            if (host_node is FSvgNode)
            {
                while (pushCount > 0)
                {
                    rend.popTransform((FSvgNode)host_node);
                    pushCount--;
                }
            }
        }


    }
}
