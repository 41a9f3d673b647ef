/*
 * Implements the base of the SVG node tree: each node stores raw attribute strings, a parent link
 * and a list of children, and answers style and geometry questions from them on demand. Attributes
 * arrive through setAttributesAndInfo, setAttribute or setAttributeFromCss, and
 * expandStyleAttributeIfNotDone can unpack an inline style into the same map. Nothing is parsed
 * until a getter runs. Most getters build a property object on first use and keep it in a field,
 * so whatever attributes exist at that first read decide the result from then on. Inherited values
 * and percentage viewport sizes are found by climbing m_parent, so the parent links that addChild
 * sets must be in place first.
 */
using System;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.svg.properties;
using ibex4.utils.helpers;

using ibex4.renderer;

namespace ibex4.svg.nodes
{
    /// <summary>
    /// Subclasses supply getTypeName and may opt into children or transforms; attribute storage,
    /// inheritance and property caching all live here.
    /// </summary>
    abstract class FSvgNode
    {
        /// <summary>
        /// Guards expandStyleAttributeIfNotDone so that the style string is processed at most once
        /// per node.
        /// </summary>
        bool _style_attribute_expanded = false;

        /// <summary>
        /// Set by setAttributesAndInfo. getViewport reads its inner userspace width and height as
        /// defaults, so it must be set before a viewport is requested.
        /// </summary>
        SvgInfo _info;

        /// <summary>
        /// Raw attribute values keyed by attribute name; values stay as text and property objects
        /// parse them later.
        /// </summary>
        ExtendedMap<string, string> m_attributes = new ExtendedMap<string, string>();
        /// <summary>
        /// Children in insertion order; TextNode reorders and filters this same list when
        /// normalising.
        /// </summary>
        protected ExtendedList<FSvgNode> _children = new ExtendedList<FSvgNode>();
        /// <summary>
        /// Set only through setParent, which addChild calls; it is null for an unattached node, and
        /// that null ends every upward lookup.
        /// </summary>
        FSvgNode m_parent ;

        /// <summary>
        /// Each field from here caches a property object that its getter creates on the first call;
        /// null means not yet requested, not that the attribute is absent.
        /// </summary>
        WidthProperty _width;
        HeightProperty _height;
        private XProperty _x;
        private YProperty _y;
        private CYProperty _cy;
        private CXProperty _cx;
        private RProperty _r;
        FontFamilyProperty _font_family;
        FontStyleProperty _font_style;

        FontWeightProperty _font_weight;
        FontSizeProperty _font_size;
        TextDecorationProperty _text_decoration;
        OrientProperty _orient;
        NumericProperty _refX;
        NumericProperty _refY;
        NumericProperty _x1;
        NumericProperty _x2;
        NumericProperty _rx;
        NumericProperty _ry;
        NumericProperty _y1;
        NumericProperty _y2;
        private NumericProperty _fx;
        private NumericProperty _fy;
        private PreserveAspectRatioProperty _preserve_aspect_ratio;
        /// <summary>
        /// Caches for getViewBox and getViewport; once built they are not recomputed, even if
        /// attributes change later.
        /// </summary>
        SvgViewbox _viewbox;
        SvgRect _viewport;
        private TransformProperty _transform;
        private GradientTransformProperty _gradient_transform;
        private ClipProperty _clip;
        private ClipPathProperty _clip_path;
        StrokeWidthProperty _stroke_width;
        private ZIndexProperty _z_index;
        private NumericProperty _opacity;
        NumericProperty m_text_length;
        NumericProperty _offset;
        FillOpacityProperty _fill_opacity;
        StrokeOpacityProperty _stroke_opacity;

        NumericProperty _marker_width;
        NumericProperty _marker_height;
        MarkerEndProperty _marker_end;
        MarkerMidProperty _marker_mid;
        MarkerStartProperty _marker_start;

        private NumericProperty _dx;
        private NumericProperty _dy;
        StrokeDashArrayProperty _stroke_dash_array;
        StrokeLineCapProperty _stroke_line_cap;
        StrokeLineJoinProperty _stroke_line_join;
        StrokeMiterLimitProperty _stroke_miter_limit;
        WritingModeProperty _writingModeProperty;
        DirectionProperty _directionProperty;

        protected FSvgNode()
        {
        }

        public abstract string getTypeName();

        public FSvgNode getParentNode()
        {
            return m_parent;
        }

        /// <summary>
        /// Returns true as soon as any descendant reports a need for shaping. The base node adds no
        /// need of its own, so a leaf returns false unless a subclass overrides this.
        /// </summary>
        public virtual bool NeedCharacterShaping()
        {
            if (_children == null)
                return false;
            foreach (FSvgNode fn in _children)
            {
                if (fn.NeedCharacterShaping())
                    return true;
            }
            return false;

        }

       
        public virtual void finialise()
        {
        }
        /// <summary>
        /// First value wins: a name already present, from markup or an earlier call, is left
        /// untouched, so whichever call sets a name first decides it.
        /// </summary>
        public void setAttributeFromCss(string name, string value)
        {
            if (null == m_attributes)
                m_attributes = new ExtendedMap<string, string>();
            else
            { // check if the tag is the same

                if (m_attributes.ContainsKey(name)) {
                    return;
                } 
            }

            m_attributes.Add(name, value);
        }
        /// <summary>
        /// Unlike setAttributeFromCss, this overwrites any existing value.
        /// </summary>
        public void setAttribute(string name, string value)
        {
            if (null == m_attributes)
                m_attributes = new ExtendedMap<string, string>();

            m_attributes[name]=value;
        }
        /// <summary>
        /// Stores info even when attribs is null. Entries go in through Add rather than the
        /// indexer, so duplicate keys follow ExtendedMap.Add rather than the overwrite done by
        /// setAttribute.
        /// </summary>
        public void setAttributesAndInfo(SvgInfo info, ExtendedMap<string,string> attribs)
        {   _info = info;
            if (attribs == null)
                return;
            foreach (KeyValuePair<string, string> kv in attribs)
            {
                string key = kv.Key;
                string value = kv.Value;

                m_attributes.Add(key, value);
      

            }

        }

        /// <summary>
        /// Null children are ignored. The parent link is set here so that inherited lookups and
        /// viewport searches can climb from the child.
        /// </summary>
        public void addChild(FSvgNode child)
        {
            if (child != null)
            {
                _children.push_back(child);
                child.setParent(this);
            }
        }
        public void setParent(FSvgNode other)
        {
            m_parent = other;
        }
        /// <summary>
        /// Starts with the node itself, so an svg or symbol node returns itself; returns null when
        /// no node up the chain is one of those types.
        /// </summary>
        public FSvgNode getParentViewportElement()
        {
            for (FSvgNode node = this; node != null; node = node.m_parent)
            {
                if (node is SvgNode || node is SymbolNode)
                {
                    return node;
                }
            }

            return null;
        }
        public ExtendedList<FSvgNode> getChildren()
        {
            return _children;
        }


        /// <summary>
        /// This and the getters that follow create their property object once, passing this node so
        /// the object can read its attributes, and then return the same instance.
        /// </summary>
        public TransformProperty getTransformProperty()
        {
            if (_transform == null)
                _transform = new TransformProperty(this);
            return _transform;
        }
        public GradientTransformProperty getGradientTransformProperty()
        {
            if (_gradient_transform == null)
                _gradient_transform = new GradientTransformProperty(this);
            return _gradient_transform;
        }
        public FontSizeProperty getFontSizeProperty()
        {
            if (_font_size == null)
                _font_size = new FontSizeProperty(this);
            return _font_size;
        }
        public FontFamilyProperty getFontFamily()
        {
            if (_font_family == null)
                _font_family = new FontFamilyProperty(this);
            return _font_family;
        }

        public FontStyleProperty getFontStyle()
        {
            if (_font_style == null)
                _font_style = new FontStyleProperty(this);
            return _font_style;
        }

        public DirectionProperty getDirectionProperty()
        {
            if (_directionProperty == null)
                _directionProperty = new DirectionProperty(this);
            return _directionProperty;
        }

        public TextDecorationProperty getTextDecoration()
        {
            if (_text_decoration == null)
                _text_decoration = new TextDecorationProperty(this);
            return _text_decoration;
        }
        public FontWeightProperty getFontWeight()
        {
            if (_font_weight == null)
                _font_weight = new FontWeightProperty(this);
            return _font_weight;
        }

        /// <summary>
        /// Defaults to 1 when unspecified and is clamped into 0 to 1 once, when first created.
        /// </summary>
        public NumericProperty getOpacity()
        {
            if (_opacity == null)
            {
                _opacity = new NumericProperty("opacity", this, 1);
                _opacity.clamp(0, 1);
            }
            return _opacity;
        }
        /// <summary>
        /// Defaults to 1 when no textLength attribute is given.
        /// </summary>
        public NumericProperty getTextLength()
        {
            if (m_text_length == null)
            {
                m_text_length = new NumericProperty("textLength", this, 1);
            }
            return m_text_length;
        }

        /// <summary>
        /// A percentage offset is scaled before clamping: a parsed 50 from "50%" becomes 0.5,
        /// whereas clamping first would have turned it into 1.
        /// </summary>
        public NumericProperty getOffset()
        {
            if (_offset == null)
            {
                _offset = new NumericProperty("offset", this, 0);
                if (StringHelper.endsWidth(_offset.getSpecified(), "%"))
                {
                    _offset.setFloat(_offset.getFloat() / 100.0f);
                }
                _offset.clamp(0, 1);
            }
            return _offset;
        }

        /// <summary>
        /// Fill and stroke opacity are clamped into 0 to 1 on creation, as opacity is.
        /// </summary>
        public FillOpacityProperty getFillOpacity()
        {
            if (_fill_opacity == null)
            {
                _fill_opacity = new FillOpacityProperty(this);
                _fill_opacity.clamp(0, 1);
            }
            return _fill_opacity;
        }
        public StrokeOpacityProperty getStrokeOpacity()
        {
            if (_stroke_opacity == null)
            {
                _stroke_opacity = new StrokeOpacityProperty(this);
                _stroke_opacity.clamp(0, 1);
            }
            return _stroke_opacity;
        }


        public ClipProperty getClipProperty()
        {
            if (_clip == null)
                _clip = new ClipProperty(this);
            return _clip;
        }
        public ClipPathProperty getClipPathProperty()
        {
            if (_clip_path == null)
                _clip_path = new ClipPathProperty(this);
            return _clip_path;
        }

        public OrientProperty getOrientProperty()
        {
            if (_orient == null)
                _orient = new OrientProperty(this);
            return _orient;
        }
        
        public WritingModeProperty getWritingModeProperty()
        {
            if (_writingModeProperty == null)
                _writingModeProperty = new WritingModeProperty(this);
            return _writingModeProperty;
        }

        /// <summary>
        /// A missing attribute reads as the empty string.
        /// </summary>
        public string getString(string property_name)
        {
            return getString(property_name, "");
        }
        /// <summary>
        /// An "inherit" value asks the parent's getString, which returns only the parent's own
        /// value. For example, with deflt "", a grandparent fill="red", a parent without fill and a
        /// child fill="inherit", the child gets "" rather than red; the lookup climbs further only
        /// if the parent also says "inherit".
        /// </summary>
        public string getString(string property_name, string deflt)
        {
            if (null == m_attributes)
                return deflt;
            if (!m_attributes.ContainsKey(property_name))
                return deflt;

            string raw = m_attributes.get(property_name);
            if ("inherit".Equals(raw))
            {
                if (m_parent != null)
                {
                    return m_parent.getString(property_name, deflt);
                }

                return deflt;
            }
            return raw;
        }
      

        /** width in pixels*/
        public float getWidth()
        {
            if (_width == null)
            {
                _width = new WidthProperty(this);
            }
            return _width.getFloat();
        }

        public StrokeDashArrayProperty getStrokeDashArrayProperty()
        {
            if (_stroke_dash_array == null)
            {
                _stroke_dash_array = new StrokeDashArrayProperty(this);
            }
            return _stroke_dash_array;
        }

        public StrokeLineCapProperty getStrokeLineCapProperty()
        {
            if (_stroke_line_cap == null)
                _stroke_line_cap = new StrokeLineCapProperty(this);
            return _stroke_line_cap;
        }

        public StrokeLineJoinProperty getStrokeLineJoinProperty()
        {
            if (_stroke_line_join == null)
                _stroke_line_join = new StrokeLineJoinProperty(this);
            return _stroke_line_join;
        }

        /// <summary>
        /// Unlike the neighbouring stroke getters, this returns the parsed float, not the property
        /// object.
        /// </summary>
        public float getStrokeMiterLimitProperty()
        {
            if (_stroke_miter_limit == null)
                _stroke_miter_limit = new StrokeMiterLimitProperty(this);
            return _stroke_miter_limit.getFloat();
        }

        public float getStrokeWidth()
        {
            if (_stroke_width == null)
            {
                _stroke_width = new StrokeWidthProperty(this);
            }
            return _stroke_width.getFloat();
        }

        public float getHeight()
        {
            if (_height == null)
            {
                _height = new HeightProperty(this);
            }
            return _height.getFloat();
        }

        public PreserveAspectRatioProperty getPreserveAspectRatioProperty()
        {
            if (_preserve_aspect_ratio == null)
            {
                _preserve_aspect_ratio = new PreserveAspectRatioProperty(this);
            }
            return _preserve_aspect_ratio;
        }

        public float getX()
        {
            if (_x == null)
            {
                _x = new XProperty(this);
            }
            return _x.getFloat();
        }


        public SvgInfo getInfo()
        {
            return _info;
        }


        public float getCX()
        {
            if (_cx == null)
            {
                _cx = new CXProperty(this);
            }
            return _cx.getFloat();
        }

        public float getCY()
        {
            if (_cy == null)
            {
                _cy = new CYProperty(this);
            }
            return _cy.getFloat();
        }

        /// <summary>
        /// Returns the property object, while the other centre and coordinate getters return
        /// floats.
        /// </summary>
        public RProperty getR()
        {
            if (_r == null)
            {
                _r = new RProperty(this);
            }
            return _r;
        }

        /// <summary>
        /// rx, ry, x1, x2, y1, y2, refX, refY, dx and dy all default to 0 through NumericProperty
        /// when absent.
        /// </summary>
        public float getRX()
        {
            if (_rx == null)
            {
                _rx = new NumericProperty("rx", this, 0);
            }
            return _rx.getFloat();
        }
	    
        public float getRY()
        {
            if (_ry == null)
            {
                _ry = new NumericProperty("ry", this, 0);
            }
            return _ry.getFloat();
        }


        public float getX1()
        {
            if (_x1 == null)
            {
                _x1 = new NumericProperty("x1", this, 0);
            }
            return _x1.getFloat();
        }
        public float getRefY()
        {
            if (_refY == null)
            {
                _refY = new NumericProperty("refY", this, 0);
            }
            return _refY.getFloat();
        }
        public float getRefX()
        {
            if (_refX == null)
            {
                _refX = new NumericProperty("refX", this, 0);
            }
            return _refX.getFloat();
        }

        public float getX2()
        {
            if (_x2 == null)
            {
                _x2 = new NumericProperty("x2", this, 0);
            }
            return _x2.getFloat();
        }

        public float getY1()
        {
            if (_y1 == null)
            {
                _y1 = new NumericProperty("y1", this, 0);
            }
            return _y1.getFloat();
        }

        public float getY2()
        {
            if (_y2 == null)
            {
                _y2 = new NumericProperty("y2", this, 0);
            }
            return _y2.getFloat();
        }
        /** y coordinates for text strings etc*/
        public float getY()
        {
            if (_y == null)
            {
                _y = new YProperty(this);
            }
            return _y.getFloat();
        }
        /** y coordinates for text strings etc*/
        public float getDY()
        {
            if (_dy == null)
            {
                _dy = new NumericProperty("dy", this, 0);
            }
            return _dy.getFloat();
        }
        public float getDX()
        {
            if (_dx == null)
            {
                _dx = new NumericProperty("dx", this, 0);
            }
            return _dx.getFloat();
        }
        /// <summary>
        /// A missing or blank viewBox does not leave the box undefined. An svg node falls back to
        /// its own x, y, width and height, so an svg 200 wide and 100 high at 0, 0 gets 0, 0, 200,
        /// 100; any other node gets an all-zero box.
        /// </summary>
        public SvgViewbox getViewBox()
        {

            if (_viewbox == null)
            {
                // getString returns the empty string for a missing attribute, so Trim always has a
                // string to work on here.
                string vb = getString("viewBox").Trim();


                if (vb.Length == 0)
                {
                    float x = 0, y = 0, w = 0, h = 0;
                    if (this is SvgNode)
                    {
                        SvgNode sn = (SvgNode)this;
                        x = sn.getX();
                        y = sn.getY();
                        w = sn.getWidth();
                        h = sn.getHeight();
                    }
                    _viewbox = new SvgViewbox(x, y, w, h);
                }
                else
                    _viewbox = new SvgViewbox(vb);
            }
            return _viewbox;
        }

        /** return the viewport for the element, ensure that we search out from
         * start node if there is not width, height or X,Y present.
         */
        public SvgRect getViewport()
        {
            // Computed once and cached. Percentage lengths resolve against the nearest enclosing
            // svg or symbol viewport, which is itself computed recursively up the tree.
            if (_viewport == null)
            {
                // Starts from the parent, so an svg element resolves against the enclosing
                // viewport element rather than itself.
                FSvgNode node = m_parent != null ? m_parent.getParentViewportElement() : null;

                float parent_vpw = 0;
                float parent_vph = 0;

                // With no enclosing viewport element the parent size stays 0, so percentage x, y,
                // width and height all resolve to 0.
                if (node != null)
                {
                    parent_vpw = node.getViewport().getWidth();
                    parent_vph = node.getViewport().getHeight();
                }

                float x =
                    getViewportProperty(
                        this,
                        "x",
                        getString("x"),
                        parent_vpw,
                        0,
                        SvgLengthDirection.Horizontal);
                float y =
                    getViewportProperty(
                        this,
                        "y",
                        getString("y"),
                        parent_vph,
                        0,
                        SvgLengthDirection.Vertical);
                // A missing width or height falls back to the inner userspace size from _info,
                // while a missing x or y falls back to 0.
                float width =
                    getViewportProperty(
                        this,
                        "width",
                        getString("width"),
                        parent_vpw,
                        _info.inner_width_userspace_pixels,
                        SvgLengthDirection.Horizontal);
                float height =
                    getViewportProperty(
                        this,
                        "height",
                        getString("height"),
                        parent_vph,
                        _info.inner_height_userspace_pixels,
                        SvgLengthDirection.Vertical);
                _viewport = new SvgRect(x, y, width, height);
            }
            return _viewport;
        }


        /// <summary>
        /// Tests only for presence; a blank viewBox value still counts as present.
        /// </summary>
        public bool getHasViewbox()
        {
            if (null == m_attributes)
                return false;
            return m_attributes.ContainsKey("viewBox");
        }

        /** Get the specified name is present in the attributes*/
        public bool getHas(string name)
        {
            if (null == m_attributes)
                return false;
            return m_attributes.ContainsKey(name);
        }

        public bool getHasX()
        {
            return getHas("x");
        }
        public bool getHasY()
        {
            return getHas("y");
        }
        public bool getHasDX()
        {
            return getHas("dx");
        }
        public bool getHasClass()
        {
            return getHas("class");
        }
        public bool getHasTransform()
        {
            return getHas("transform");
        }
        public bool getHasDY()
        {
            return getHas("dy");
        }

        /// <summary>
        /// getStringInherited keeps climbing until some ancestor has a concrete value. Stop colour
        /// and opacity therefore come from the nearest ancestor that defines them, defaulting to
        /// black and 1.
        /// </summary>
        public string getStopColor()
        {
            return getStringInherited("stop-color", "black");
        }

        public float getStopOpacity()
        {
            return getFloatInherited("stop-opacity", 1);
        }
        /** get inherited, 'inherit' or null/not value for inherited properties*/
        public string getStringInherited(string name, string deflt)
        {
            // A missing attribute and an explicit "inherit" are treated alike: both defer to the
            // parent, and the default applies only when the root is passed without finding a
            // value.
            if (null == m_attributes || (!m_attributes.ContainsKey(name)))
            {
                if (null == m_parent)
                    return deflt;
                return m_parent.getStringInherited(name, deflt);
            }

            string raw = m_attributes.get(name);
            if ("inherit".Equals(raw))
            {
                if (null == m_parent)
                    return deflt;
                return m_parent.getStringInherited(name, deflt);
            }


            return raw;
        }

        /// <summary>
        /// Same climb as getStringInherited; the value found is parsed with SvgRect.parseToFloat
        /// and is not clamped.
        /// </summary>
        public float getFloatInherited(string name, float deflt)
        {
            if (null == m_attributes || (!m_attributes.ContainsKey(name)))
            {
                if (null == m_parent)
                    return deflt;
                return m_parent.getFloatInherited(name, deflt);
            }

            string raw = m_attributes.get(name);
            if ("inherit".Equals(raw))
            {
                if (null == m_parent)
                    return deflt;
                return m_parent.getFloatInherited(name, deflt);
            }


            return SvgRect.parseToFloat(raw);
        }

        /// <summary>
        /// node is the node whose attribute is read; inValue only decides between empty, percentage
        /// and plain handling; calcParentVP is the parent viewport length in the matching
        /// direction.
        /// </summary>
        private float getViewportProperty(
            FSvgNode node,
            string propertyName,
            string inValue,
            float calcParentVP,
            float defaultValue,
            SvgLengthDirection dir)
        {
            inValue = inValue.Trim();
            float outVal=0f;

            if (inValue.Length > 0)
            {
                // Percentages scale the parent length: width "50%" against a parent viewport 400
                // wide gives 0.5 × 400 = 200.
                if (inValue.EndsWith("%"))
                {

                    float val =
                        SvgRect.parseToFloat(inValue.Substring(0, inValue.Length - 1)) / 100.0f;
                    outVal = calcParentVP * val;
                }
                else
                {
                    // Other values are parsed by a fresh NumericProperty reading propertyName from
                    // node, not from inValue, with 0 as its default; this object is not cached.
                    NumericProperty np =
                        new NumericProperty(propertyName, node, 0);
                    outVal = np.getFloat();
                }

            }
            else
                outVal = defaultValue;



            return outVal;
        }

        /**
         * Not all elements support transform, and we want to have it
         * so that things which do not have a transforme specified do not support
         * it for path writing etc
         */
        public virtual bool getSupportsTransform()
        {
            // Overridden to return true by GNode, ANode, RectNode, LineNode and TextNode.
            return false;
        }

        /**
         * Indicates that the node is a Graphics element
         * defined in SVG Spec 11.6
         */
        public bool getIsGraphicsElement()
        {
            // because we implicitly do not support text child nodes
            // we use type-tests to determine support
            return (
                this is CircleNode
                    || this is EllipseNode
                    || this is LineNode
                    || this is PathNode
                    || this is PolygonNode
                    || this is PolylineNode
                    || this is RectNode
                    || (this is TextNode && !(this is TSpanNode) && !(this is StyleNode))
                    || this is UseNode);
        }

        /**
		 * Indicates that the node is a Container element
         * defined in SVG Spec 11.3
		 */
        public bool getIsContainerElement()
        {
            // A pure type test that does not consult getSupportsChildren, so SwitchNode and
            // SymbolNode count as containers while reporting no child support.
            return (
                this is DefsNode
                    || this is GNode
                    || this is MarkerNode
                    || this is PatternNode
                    || this is SvgNode
                    || this is SymbolNode
                    || this is ANode
                    || this is GlyphNode
                    || this is MaskNode
                    || this is MissingGlyphNode
                    || this is SwitchNode
                    || this is ANode
      );

        }

        /// <summary>
        /// The z-index property is read as an integer rather than a float.
        /// </summary>
        public int getZIndex()
        {
            if (_z_index == null)
            {
                _z_index = new ZIndexProperty(this);
            }
            return _z_index.getInt();
        }

        /// <summary>
        /// Expansion only adds names not yet in the map. Call this before the property getters,
        /// since their objects are cached after the first read.
        /// </summary>
        public void expandStyleAttributeIfNotDone() {
		// The flag is set before any check, so a node without a style attribute is also marked
		// done and a style added later is never expanded.
		if(_style_attribute_expanded) return;
		_style_attribute_expanded = true;

		
		if (m_attributes == null || (!m_attributes.ContainsKey("style"))) {
			return;
		}
		
		
		string val = m_attributes.get("style");
		if (val == null || val.Length == 0) {
			return;
		}
		// Declarations are split on semicolons, then each on colons. Only the first two pieces are
		// used, trimmed, and a declaration giving fewer than two pieces is skipped.
		string[] decls = StringHelper.Split(val, ';');
		if(decls == null) 
			return;
		for (int i=0; i < decls.Length; i++) {
			string[] kv = StringHelper.Split(decls[i], ':');
			if (kv != null && kv.Length >= 2) {
				string k = kv[0].Trim();
				string v = kv[1].Trim();
				// Attributes already present win over style declarations: with fill="green" and
				// style "fill:red; stroke:blue", fill stays green and stroke becomes blue.
				if (!m_attributes.ContainsKey(k)) {
					m_attributes.Add(k, v);
				}
			}
		}
    }

        /// <summary>
        /// Returns the field itself, so changes made through it affect later lookups on this node.
        /// </summary>
        public ExtendedMap<string, string> getAttributes()
        {
            return m_attributes;
        }

        /// <summary>
        /// Overridden to true by the kinds that hold child nodes, such as svg, g, a, defs, marker,
        /// text and both gradients.
        /// </summary>
        public virtual bool getSupportsChildren()
        {
            return false;
        }

        public MarkerStartProperty getMarkerStart()
        {
            if (_marker_start == null)
                _marker_start = new MarkerStartProperty(this);
            return _marker_start;
        }
        public MarkerMidProperty getMarkerMid()
        {
            if (_marker_mid == null)
                _marker_mid = new MarkerMidProperty(this);
            return _marker_mid;
        }

        public MarkerEndProperty getMarkerEnd()
        {
            if (_marker_end == null)
                _marker_end = new MarkerEndProperty(this);
            return _marker_end;
        }

        /// <summary>
        /// markerWidth and markerHeight default to 3 when absent.
        /// </summary>
        public float getMarkerWidth()
        {
            if (_marker_width == null)
            {
                _marker_width = new NumericProperty("markerWidth", this, 3);
            }
            return _marker_width.getFloat();
        }

        public float getMarkerHeight()
        {
            if (_marker_height == null)
            {
                _marker_height = new NumericProperty("markerHeight", this, 3);
            }
            return _marker_height.getFloat();
        }

        /// <summary>
        /// Differences are taken as end minus start, so from (1, 1) to (4, 5) Atan2 receives Ry 4
        /// and Rx 3, y first, and the radian result is converted to degrees.
        /// </summary>
        protected float getAngleFrom2Points(SvgPoint start, SvgPoint end)
        {
            float Rx = end.x - start.x;
            float Ry = end.y - start.y;

            float angle=(0.0f);

            angle = (float) Math2.Atan2(Ry, Rx); // quadrant aware
            return (float) Math2.toDegrees(angle);
        }


        /// <summary>
        /// Focal point coordinates default to 0 when absent.
        /// </summary>
        public float getFx()
        {
            if (_fx == null)
            {
                _fx = new NumericProperty("fx", this, 0);
            }
            return _fx.getFloat();
        }

        public float getFy()
        {
            if (_fy == null)
            {
                _fy = new NumericProperty("fy", this, 0);
            }
            return _fy.getFloat();
        }
    }
}
