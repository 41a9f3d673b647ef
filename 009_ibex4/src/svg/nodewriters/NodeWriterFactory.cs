/*
 * Maps each parsed SVG node to an object that draws it, and draws a list of child nodes in order.
 * GetWriter tests the node's runtime type in a fixed order and creates a new writer for drawable
 * kinds. Metadata, definitions, styles, scripts, clip paths, masks, gradients, null and
 * unsupported nodes get no writer. write walks a child list, asks GetWriter for each child, and
 * passes the renderer, the child, the z-index and the pass flag to that writer's Write.
 */
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.svg.nodes;

namespace ibex4.svg.nodewriters
{
    internal abstract class NodeWriterFactory
    {
        

        /// <summary>
        /// Each call builds a new writer instance, so no writer state is shared between nodes. The
        /// first type check that matches decides the result, so if one node class derives from
        /// another, the earlier test wins.
        /// </summary>
        public static FNodeWriter GetWriter(FSvgNode node)
        {
            if (node is SvgNode)
            {
                return new SvgNodeWriter();
            }
            else if (node is RectNode)
            {
                return new RectNodeWriter();
            }
            else if (node is GNode)
            {
                return new GNodeWriter();
            }
            else if (node is ANode)
            {
                return new ANodeWriter();
            }
            else if (node is CircleNode)
            {
                return new CircleNodeWriter();
            }
            else if (node is EllipseNode)
            {
                return new EllipseNodeWriter();
            }
            else if (node is TitleNode)
            {
                return new TitleNodeWriter();
            }
            else if (node is DescNode)
            {
                return new DescNodeWriter();
            }
            else if (node is PolygonNode)
            {
                return new PolygonNodeWriter();
            }
            else if (node is TextNode)
            {
                return new TextNodeWriter();
            }
            else if (node is PolylineNode)
            {
                return new PolylineNodeWriter();
            }
            else if (node is LineNode)
            {
                return new LineNodeWriter();
            }
            else if (node is PathNode)
            {
                return new PathNodeWriter();
            }
            else if (node is MetadataNode)
            {
                //ignore input
            }
            else if (node is DefsNode)
            {
                //ignore input
            }
            else if (node is ImageNode)
            {
                return new ImageNodeWriter();
            }
            else if (node is NullNode)
            {
                //ignore input
            }
            else if (node is StyleNode)
            {
                //ignore input
            }
            else if (node is ScriptNode)
            {
                //ignore input
            }
            else if (node is ClipPathNode)
            {
                //ignore input
            }
            else if (node is MarkerNode)
            {
                return new MarkerNodeWriter();
            }
            else if (node is UseNode)
            {
                return new UseNodeWriter();
            }
            else if (node is MaskNode)
            {
                //ignore input
            }
            else if (node is TSpanNode)
            {
                return new TSpanNodeWriter();
            }
            else if (node is UnsupportedNode)
            {
                //ignore input
            }
            else if (node is LinearGradientNode)
            {
            }

            // Reached by the ignored kinds and by any node type not listed. A null result tells
            // write to skip the node without drawing or logging anything.
            return null;
        }
        /// <summary>
        /// Draws the children in list order, so later children reach the renderer after earlier
        /// ones. z_index and first_pass are passed unchanged to every writer.
        /// </summary>
        public static void write(FSvgRenderer rend, ExtendedList<FSvgNode> children, int z_index, bool first_pass)
        {
            // A list that ExtendedList.empty reports as empty returns before any writer is
            // created.
            if (ExtendedList<FSvgNode>.empty(children))
            {
                return;
            }
            foreach (var child in children)
            {
                FNodeWriter writer = GetWriter(child);
                // A child whose kind has no writer is skipped silently, and its own children are
                // not visited here either.
                if (writer != null)
                {
                    writer.Write(rend, child, z_index, first_pass);
                }
            }

        }
    }
}
