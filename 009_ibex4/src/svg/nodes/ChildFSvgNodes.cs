/*
 * Defines the concrete SVG element kinds as small subclasses of FSvgNode. Each one reports its
 * element name through getTypeName and, where it departs from the base default of false, says
 * whether it accepts children or a transform. FSvgNode holds all attribute storage and property
 * lookup. These classes change behaviour only through those overrides and through the type tests
 * FSvgNode runs on them, such as finding viewport elements or classifying graphics and container
 * elements. SvgNode is the only class here with state of its own.
 */
namespace ibex4.svg.nodes
{
    /// <summary>
    /// Element kind named "null"; it keeps every base default, so it takes neither children nor a
    /// transform.
    /// </summary>
    class NullNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "null";
        }
    }
    class MarkerNode : FSvgNode
    {
        /// <summary>
        /// Marker content is held as child nodes, so this overrides the base default of false.
        /// </summary>
        public override bool getSupportsChildren()
        {
            return true;
        }
        public override string getTypeName()
        {
            return "marker";
        }
    }
    /// <summary>
    /// getParentViewportElement stops at a SymbolNode as well as an SvgNode, so a symbol sets the
    /// viewport its descendants resolve percentage lengths against.
    /// </summary>
    class SymbolNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "symbol";
        }

    }
    class ScriptNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "script";
        }
    }
    class PatternNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "pattern";
        }
    }
    class MaskNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "mask";
        }
    }
    /// <summary>
    /// Adds no members. Its subclasses share only this type, yet GlyphNode and MissingGlyphNode
    /// still count as containers in getIsContainerElement.
    /// </summary>
    abstract class UnsupportedNode : FSvgNode
    {
        // those nodes which we simply do not want to support
    }
    class FontNode : UnsupportedNode
    {
        public override string getTypeName()
        {
            return "font";
        }
    }
    class GlyphNode : UnsupportedNode
    {
        public override string getTypeName()
        {
            return "glyph";
        }
    }
    class FontFaceNode : UnsupportedNode
    {
        public override string getTypeName()
        {
            return "font-face";
        }
    }
    class MissingGlyphNode : UnsupportedNode
    {
        public override string getTypeName()
        {
            return "missing-glyph";
        }
    }
    /// <summary>
    /// Besides the shared attributes, an svg node records whether it is the document root and
    /// caches its outer width and height property objects.
    /// </summary>
    class SvgNode : FSvgNode
    {
        /// <summary>
        /// False until setIsRoot is called, as a bool field defaults to false.
        /// </summary>
        bool _is_root;
        ibex4.svg.properties.OuterWidthProperty _outer_width;
        ibex4.svg.properties.OuterHeightProperty _outer_height;


        public bool getIsRoot()
        {
            return _is_root;
        }
        public void setIsRoot(bool arg)
        {
            _is_root = arg;
        }

        public override bool getSupportsChildren()
        {
            return true;
        }
        /// <summary>
        /// Creates the OuterWidthProperty on the first call and reuses it afterwards; the height
        /// getter below follows the same pattern.
        /// </summary>
        public float getOuterWidthMps()
        {
            if (_outer_width == null)
            {
                _outer_width = new ibex4.svg.properties.OuterWidthProperty(this);
            }
            return _outer_width.getFloat();
        }
        public float getOuterHeightMps()
        {
            if (_outer_height == null)
            {
                _outer_height = new ibex4.svg.properties.OuterHeightProperty(this);
            }
            return _outer_height.getFloat();
        }

        public override string getTypeName()
        {
            return "svg";
        }
    }

    class TitleNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "title";
        }
    }

    class MetadataNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "metadata";
        }
    }

    /// <summary>
    /// Group element: accepts both children and a transform.
    /// </summary>
    class GNode : FSvgNode
    {
        public override bool getSupportsTransform()
        {
            return true;
        }

        public override bool getSupportsChildren()
        {
            return true;
        }

        public override string getTypeName()
        {
            return "g";
        }


        /// <summary>
        /// Overrides the base finialise with an equally empty body, so finishing a group does no
        /// extra work.
        /// </summary>
        public override void finialise()
        {
        }

    }

    class ANode : FSvgNode
    {
        public override bool getSupportsTransform()
        {
            return true;
        }
        public override bool getSupportsChildren()
        {
            return true;
        }
        public override string getTypeName()
        {
            return "a";
        }
    }

    class PolygonNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "polygon";
        }
    }

    /// <summary>
    /// Accepts a transform but, unlike g, keeps the base answer of no children.
    /// </summary>
    class RectNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "rect";
        }
        public override bool getSupportsTransform()
        {
            return true;
        }
    }

    class StopNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "stop";
        }
    }

    class DescNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "desc";
        }
    }

    class PolylineNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "polyline";
        }
    }

    class CircleNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "circle";
        }
    }

    class EllipseNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "ellipes";
        }


    }

    class ClipPathNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "clip-path";
        }
    }

    /// <summary>
    /// Holds definitions as children; it does not override getSupportsTransform, so it reports
    /// false.
    /// </summary>
    class DefsNode : FSvgNode
    {
        public override bool getSupportsChildren()
        {
            return true;
        }

        public override string getTypeName()
        {
            return "defs";
        }
    }

    /// <summary>
    /// Both gradient kinds accept children so that their stop nodes can be attached.
    /// </summary>
    class RadialGradientNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "radialGradient";
        }

        public override bool getSupportsChildren()
        {
            return true;
        }

    }

    class LinearGradientNode : FSvgNode
    {
        public override bool getSupportsChildren()
        {
            return true;
        }

        public override string getTypeName()
        {
            return "linearGradient";
        }
    }

    /// <summary>
    /// Derives from TSpanNode, so the TSpanNode test in getIsGraphicsElement excludes it from the
    /// graphics elements.
    /// </summary>
    class TRefNode : TSpanNode
    {
        public override string getTypeName()
        {
            return "tref";
        }
    }

    /// <summary>
    /// Also derives from TSpanNode, which already keeps it out of getIsGraphicsElement before its
    /// own StyleNode test is reached.
    /// </summary>
    class StyleNode : TSpanNode
    {
        public override string getTypeName()
        {
            return "style";
        }
    }
    class SwitchNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "switch";
        }
    }

    /// <summary>
    /// Keeps the base defaults for children and transform, though getIsGraphicsElement counts it as
    /// a graphics element.
    /// </summary>
    class UseNode : FSvgNode
    {
        public override string getTypeName()
        {
            return "use";
        }

    }
}
