using System;
using System.Runtime.CompilerServices;
using ibex4.collections;
using ibex4.color;
using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using ibex4.xml;

namespace ibex4.logical
{
	/// <summary>
	/// Base of every node of the formatting-object tree and of the area tree. It holds the
	/// properties specified on the node (by property id), hands out inherited properties from its
	/// ancestors and initial values for the rest, and carries the area fields (offsets and
	/// dimensions in millipoints) and the traits computed from the properties (borders, padding,
	/// colors, direction).
	/// </summary>
	internal class ObjectWithAttributes
	{
		protected FRenderingContext m_rc;

		/// <summary>
		/// Properties specified on this node, indexed by property id; null until the first one is set.
		/// </summary>
		private Property[] _properties;
		/// <summary>
		/// Initial values handed out for ids that are neither specified here nor inherited, looked up
		/// once per node (the factory hands out its shared read-only instance where it has one).
		/// </summary>
		private Property[] _initialValues;

		private ObjectWithAttributes _parent;

		// ---- area fields, in millipoints ----
		public int allocation_offset_left_edge;
		public int allocation_offset_top_edge;
		public int allocation_ipd;
		public int allocation_block_progression_dimension;
		public int content_offset_left_edge;
		public int content_offset_top_edge;
		public int content_ipd;
		public int content_block_progression_dimension;
		public int content_origin_offset_x;
		public int content_origin_offset_y;
		public float content_rotation_ccw_degrees;
		public int cumulative_block_progression_dimension;
		public int space_before;
		public int space_after;
		public int start_encroachment;
		public int end_encroachment;
		public int padding_top;
		public int padding_bottom;
		public int padding_left;
		public int padding_right;
		public ETransformationBasis transform_basis = ETransformationBasis.ParentObject;

		// ---- traits ----
		public FOColour background_color;
		public FOColour foreground_color;
		public int z_index;
		public bool traits_rtl;
		public string xsl_class = XSLClass.UNDEFINED;
		public string XmlLang;
		public FBorders Borders;
		public bool _borders_are_collapsed_to_cells;

		// ---- indents cached by GetIndentStart / GetIndentEnd ----
		public int _cached_before_indent;
		public bool _cached_before_indent_is_set;
		public int _cached_after_indent;
		public bool _cached_after_indent_is_set;

		// ---- document and hyperlinks ----
		private static int s_objectNumbers;
		public int ObjectNumberInternal;
		public int ContainingHyperlinkNumber;
		public bool HyperlinkAnnotationCreated;
		public string AltOfContainingBasicLink;

		// ---- source location ----
		public int _location_line;
		public int _location_pos;

		// ---- layout state ----
		private EPart _part = EPart.all;
		private bool _completelyLoaded;
		private bool _bpdLocked;
		public ExtendedList<object> _floats_contained_in_this_ref_area;
		private ExtendedMap<object, object> _markers;
		private int _changeBarPrevailingGeneration = -1;
		public ExtendedList<FOInline> PrevailingInlines = new ExtendedList<FOInline>();

		public ObjectWithAttributes(FRenderingContext rc)
		{
			m_rc = rc;
			ObjectNumberInternal = System.Threading.Interlocked.Increment(ref s_objectNumbers);
		}

		public FRenderingContext getRC()
		{
			return m_rc;
		}

		// =====================================================================
		// parent
		// =====================================================================

		public ObjectWithAttributes getParent()
		{
			return _parent;
		}

		/// <summary>
		/// Sets the parent and returns this object, so that calls can be chained.
		/// </summary>
		public virtual ObjectWithAttributes setParent(ObjectWithAttributes new_parent)
		{
			_parent = new_parent;
			return this;
		}

		public void clearParent()
		{
			_parent = null;
		}

		public void disconnectFromParent()
		{
			_parent = null;
		}

		// =====================================================================
		// properties
		// =====================================================================

		/// <summary>
		/// The property stored on this node itself, or null.
		/// </summary>
		public Property internalGet(int id)
		{
			if (_properties == null || id <= 0 || id >= _properties.Length)
			{
				return null;
			}
			return _properties[id];
		}

		/// <summary>
		/// The value of a property for this node: the one specified here (for a relative property,
		/// also the absolute one it maps to); else, for an inherited property, the one specified on
		/// the nearest ancestor; else the initial value.
		/// </summary>
		public Property get(int id)
		{
			Property p = internalGet(id);
			if (p != null)
			{
				return p;
			}
			if (_properties != null && id > 0 && id < Ids.relative.Length && Ids.relative[id])
			{
				string wm = getWritingMode();
				int absolute = ("lr-tb".Equals(wm) || "rl-tb".Equals(wm)) ? RelativeAttributeTranslator.findAbsoluteId(wm, id) : 0;
				if (absolute > 0 && absolute != id)
				{
					p = internalGet(absolute);
					if (p != null)
					{
						return p;
					}
				}
			}
			if (id > 0 && id < Ids.inherited.Length && Ids.inherited[id])
			{
				for (ObjectWithAttributes a = getParent(); a != null; a = a.getParent())
				{
					p = a.internalGet(id);
					if (p != null)
					{
						return p;
					}
				}
			}
			return getInitialValue(id);
		}

		private Property getInitialValue(int id)
		{
			if (id <= 0 || id >= Ids.names.Length)
			{
				return null;
			}
			if (_initialValues == null)
			{
				_initialValues = new Property[Ids.names.Length];
			}
			Property p = _initialValues[id];
			if (p == null)
			{
				FRenderingContext rc = findRC();
				if (rc == null)
				{
					return null;
				}
				p = rc.getFactory().getDefault(id);
				_initialValues[id] = p;
			}
			return p;
		}

		private FRenderingContext findRC()
		{
			for (ObjectWithAttributes a = this; a != null; a = a.getParent())
			{
				if (a.m_rc != null)
				{
					return a.m_rc;
				}
			}
			return null;
		}

		public Property this[int id]
		{
			get { return get(id); }
		}

		/// <summary>
		/// The specified text of a property, as read for this node.
		/// </summary>
		public string getSpecified(int id)
		{
			Property p = get(id);
			return p == null ? null : p.getSpecifiedWithUnits();
		}

		/// <summary>
		/// The optimum component of a range property (such as content-width) in millipoints.
		/// </summary>
		public int getOpt(int id)
		{
			Property p = get(id);
			if (p == null)
			{
				return 0;
			}
			try
			{
				return p.get(Ids.OPTIMUM).getMps(this);
			}
			catch (ibex4.exceptions.BadPropertyAccessException)
			{
				return p.getMps(this);
			}
			catch (ibex4.exceptions.IbexException)
			{
				return p.getMps(this);
			}
		}

		/// <summary>
		/// True when the property is specified on this node itself (not inherited, not initial).
		/// </summary>
		public bool GetHasPropertyNotInherited(int id)
		{
			return internalGet(id) != null;
		}

		public bool GetHasPropertyOnThisOrOnSomeParent(int id)
		{
			for (ObjectWithAttributes a = this; a != null; a = a.getParent())
			{
				if (a.GetHasPropertyNotInherited(id))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when this very instance of a property is stored on this node.
		/// </summary>
		public bool getHasThisInstanceOfAProperty(Property p)
		{
			if (p == null || _properties == null)
			{
				return false;
			}
			int id = p.getId();
			if (id > 0 && id < _properties.Length && _properties[id] == p)
			{
				return true;
			}
			foreach (Property q in _properties)
			{
				if (q == p)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stores a property on this node. A relative property (before, after, start, end) is also
		/// stored under the absolute id it maps to for this node's writing-mode.
		/// </summary>
		public void addProperty(int id, Property p)
		{
			if (id <= 0 || id >= Ids.names.Length)
			{
				return;
			}
			if (_properties == null)
			{
				_properties = new Property[Ids.names.Length];
			}
			_properties[id] = p;
			if (p != null && Ids.relative[id])
			{
				string wm = getWritingMode();
				int absolute = ("lr-tb".Equals(wm) || "rl-tb".Equals(wm)) ? RelativeAttributeTranslator.findAbsoluteId(wm, id) : 0;
				if (absolute > 0 && absolute != id)
				{
					_properties[absolute] = p;
				}
			}
		}

		/// <summary>
		/// Parses a value for the property and stores it on this node.
		/// </summary>
		public void setProperty(int id, string value)
		{
			FRenderingContext rc = findRC();
			if (rc == null)
			{
				return;
			}
			if (value != null && PropertyConstants._shortHandPropertyList.ContainsKey(Ids.names[id] ?? ""))
			{
				rc.getFactory().createPropertiesUsingExpander(rc, this, id, value);
				return;
			}
			Property p = rc.getFactory().make(id, value, PrecisionLevels.NOT_FROM_SHORTHAND);
			if (p != null)
			{
				addProperty(id, p);
			}
		}

		public void setProperty(int id, object value)
		{
			if (value is Property p)
			{
				addProperty(id, p);
			}
			else
			{
				setProperty(id, value == null ? null : value.ToString());
			}
		}

		public void setProperty(int id, Property p)
		{
			addProperty(id, p);
		}

		/// <summary>
		/// Sets a property from a value and refreshes the traits that depend on it.
		/// </summary>
		public void setAttribute(int id, string value)
		{
			setProperty(id, value);
			if (id == Ids.BACKGROUND_COLOR)
			{
				calcBackgroundTraits();
			}
		}

		public void setAttribute(int id, FOColour value)
		{
			setProperty(id, value == null ? null : value.value);
			if (id == Ids.BACKGROUND_COLOR)
			{
				background_color = value;
			}
		}

		/// <summary>
		/// Removes a property specified on this node, so the inherited or initial value applies again.
		/// </summary>
		public ObjectWithAttributes setPropertyToNull(int id)
		{
			if (_properties != null && id > 0 && id < _properties.Length)
			{
				_properties[id] = null;
			}
			return this;
		}

		public Property[] getProperties()
		{
			return _properties;
		}

		/// <summary>
		/// Takes a copy of another node's specified properties.
		/// </summary>
		public void setProperties(Property[] properties)
		{
			_properties = properties == null ? null : (Property[])properties.Clone();
			_initialValues = null;
		}

		public void clearAttributes()
		{
			_properties = null;
			_initialValues = null;
		}

		/// <summary>
		/// Creates the properties from the attributes of the element that made this node. Shorthands
		/// are expanded first (each keeps what a more precise shorthand set), then the plain
		/// properties replace what the shorthands set, then the components of compound properties.
		/// </summary>
		public void createProperties(XMLContext context, ExtendedMap<string, string> attrs)
		{
			if (attrs == null)
			{
				return;
			}
			FRenderingContext rc = findRC();
			if (rc == null)
			{
				return;
			}
			NewFactory factory = rc.getFactory();
			int generation = rc.getChangeBarPrevailingSetNumber();
			_changeBarPrevailingGeneration = generation == 0 ? -1 : generation;
			ExtendedList<string> shorthands = new ExtendedList<string>();
			ExtendedList<string> compounds = new ExtendedList<string>();
			// writing-mode first: relative properties are mapped to absolute ones with it
			string wm = attrs.ContainsKey("writing-mode") ? attrs["writing-mode"] : null;
			if (wm != null)
			{
				createOneProperty(rc, factory, context, "writing-mode", wm);
			}
			ExtendedList<string> plain = new ExtendedList<string>();
			foreach (var kv in attrs)
			{
				string name = kv.Key;
				if (name == "writing-mode")
				{
					continue;
				}
				if (PropertyConstants._shortHandPropertyList.ContainsKey(name))
				{
					shorthands.push_back(name);
				}
				else if (name.IndexOf('.') > 0)
				{
					compounds.push_back(name);
				}
				else
				{
					plain.push_back(name);
				}
			}
			foreach (string name in shorthands)
			{
				if (Ids.nameToId.ContainsKey(name))
				{
					factory.createPropertiesUsingExpander(rc, this, Ids.nameToId[name], attrs[name].Trim());
				}
			}
			foreach (string name in plain)
			{
				createOneProperty(rc, factory, context, name, attrs[name]);
			}
			foreach (string name in compounds)
			{
				createCompoundProperty(name, attrs[name].Trim());
			}
		}

		private void createOneProperty(FRenderingContext rc, NewFactory factory, XMLContext context, string name, string value)
		{
			if (name.StartsWith("xmlns") || value == null)
			{
				return;
			}
			if (!PropertyConstants._propertiesWhichShouldNotBeTrimmed.ContainsKey(name))
			{
				value = value.Trim();
			}
			// On a table row, height is its block-progression-dimension; a block-progression-dimension
			// given as well is the one kept.
			if (name == "height" && this is FOTableRow)
			{
				if (GetHasPropertyNotInherited(Ids.BLOCK_PROGRESSION_DIMENSION))
				{
					return;
				}
				name = PropertyNames.BLOCK_PROGRESSION_DIMENSION;
			}
			if (!factory.nameToId.ContainsKey(name))
			{
				if (name.IndexOf(':') < 0)
				{
					Logger.getLogger().warning((context == null ? "" : context.getXMLLocation() + " ") + "unknown attribute '" + name + "' ignored");
				}
				return;
			}
			int id = factory.nameToId[name];
			Property p = factory.make(id, value, PrecisionLevels.NOT_FROM_SHORTHAND);
			if (p != null)
			{
				addProperty(id, p);
			}
			if (id == Ids.XML_LANG)
			{
				XmlLang = value;
			}
		}

		/// <summary>
		/// Sets one component of a compound property, as in "space-before.optimum" = "6pt". The
		/// compound property is made on this node if it is not yet specified here.
		/// </summary>
		public void createCompoundProperty(string name, string value)
		{
			int dot = name.IndexOf('.');
			if (dot < 0)
			{
				setProperty(Ids.nameToId.ContainsKey(name) ? Ids.nameToId[name] : 0, value);
				return;
			}
			string baseName = name.Substring(0, dot);
			string componentName = name.Substring(dot + 1);
			FRenderingContext rc = findRC();
			if (rc == null || !Ids.nameToId.ContainsKey(baseName) || !Ids.nameToId.ContainsKey(componentName))
			{
				Logger.getLogger().warning("unknown compound attribute '" + name + "' ignored");
				return;
			}
			int id = Ids.nameToId[baseName];
			int component = Ids.nameToId[componentName];
			Property compound = internalGet(id);
			if (compound == null || Ids.cached[id] || compound.getIsReadOnly())
			{
				// the factory hands the same instance to every node with the same value, so the
				// component is set on a copy of this node's own
				Property existing = compound;
				compound = rc.getFactory().makeNew(id);
				if (compound == null)
				{
					return;
				}
				if (existing != null && existing._specified != null)
				{
					compound.setSpecified(rc, existing._specified);
				}
				addProperty(id, compound);
			}
			try
			{
				Property part = compound.get(component);
				part.setSpecified(rc, value);
				compound.postSetSortingOfMinOptMax(rc, part);
			}
			catch (Exception e)
			{
				Logger.getLogger().warning("cannot set attribute '" + name + "' to '" + value + "': " + e.Message);
			}
		}

		/// <summary>
		/// Creates the properties from the attributes, places the node in the z-order of its parent
		/// and, when asked, makes the node at the top of the context's stack its parent.
		/// </summary>
		public void SetProperties_ZOrder_Parent(ExtendedMap<string, string> attrs, XMLContext context, bool set_parent)
		{
			if (context != null)
			{
				if (set_parent)
				{
					ObjectWithAttributes parent = context.peek();
					if (parent != null && parent != this)
					{
						setParent(parent);
					}
				}
				setXMLLocation(context);
			}
			createProperties(context, attrs);
			if (context != null && this is FInlineLevelNode)
			{
				// the inlines open around this node, whose backgrounds and edges it takes on
				PrevailingInlines.clear();
				foreach (ObjectWithAttributes o in context.getPrevailingInlines().getAsList())
				{
					if (o is FOInline fo && o != this)
					{
						PrevailingInlines.push_back(fo);
					}
				}
			}
			ObjectWithAttributes p = getParent();
			z_index = p == null ? 0 : p.z_index;
			if (GetHasPropertyNotInherited(Ids.Z_INDEX))
			{
				string z = get(Ids.Z_INDEX).getSpecifiedWithUnits();
				int zi;
				if (z != null && int.TryParse(z, out zi))
				{
					z_index = zi;
				}
			}
			if (p != null)
			{
				if (XmlLang == null)
				{
					XmlLang = p.XmlLang;
				}
				if (ContainingHyperlinkNumber == 0)
				{
					ContainingHyperlinkNumber = p.ContainingHyperlinkNumber;
					AltOfContainingBasicLink = p.AltOfContainingBasicLink;
				}
			}
			if (this is FOBasicLink && GetHasPropertyNotInherited(Ids.IBEX_ALT))
			{
				AltOfContainingBasicLink = get(Ids.IBEX_ALT).getSpecifiedWithUnits();
			}
		}

		/// <summary>
		/// Copies onto this node the properties specified on the source which this node does not
		/// specify itself.
		/// </summary>
		public ObjectWithAttributes appendAttributesFrom(ObjectWithAttributes source)
		{
			if (source == null || source._properties == null)
			{
				return this;
			}
			for (int i = 1; i < source._properties.Length; i++)
			{
				if (source._properties[i] != null && internalGet(i) == null)
				{
					addProperty(i, source._properties[i]);
				}
			}
			if (XmlLang == null)
			{
				XmlLang = source.XmlLang;
			}
			return this;
		}

		/// <summary>
		/// Copies one property specified on the source, when this node does not specify it itself.
		/// </summary>
		public ObjectWithAttributes appendAttributeFrom(ObjectWithAttributes source, int id)
		{
			Property p = source == null ? null : source.internalGet(id);
			if (p != null && internalGet(id) == null)
			{
				addProperty(id, p);
			}
			return this;
		}

		/// <summary>
		/// Copies the inherited properties the source holds (specified on it or on its ancestors) which
		/// this node does not specify itself.
		/// </summary>
		public void appendInheritedAttributes(ObjectWithAttributes source)
		{
			if (source == null)
			{
				return;
			}
			foreach (int i in PropertyConstants._inheritedOrShouldBeInheritedProperties)
			{
				if (internalGet(i) != null)
				{
					continue;
				}
				for (ObjectWithAttributes a = source; a != null; a = a.getParent())
				{
					Property p = a.internalGet(i);
					if (p != null)
					{
						addProperty(i, p);
						break;
					}
					if (!Ids.inherited[i])
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Copies the inherited properties of the ancestors up to and including the flow (or static
		/// content), so the node keeps them when it is moved out of its tree.
		/// </summary>
		public void appendInheritedAttributesUpToFlow()
		{
			for (ObjectWithAttributes a = getParent(); a != null; a = a.getParent())
			{
				copyInheritedFrom(a);
				if (a is AbstractFlowOrStaticContent)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Copies the inherited properties of the page sequence (and its root) which contains this node.
		/// </summary>
		public void appendPageSequenceAttributes(FRenderingContext rc)
		{
			ObjectWithAttributes ps = getContainingPageSequence();
			for (ObjectWithAttributes a = ps; a != null; a = a.getParent())
			{
				copyInheritedFrom(a);
			}
		}

		public void CopyInheritedPropertiesFrom(ObjectWithAttributes source)
		{
			for (ObjectWithAttributes a = source; a != null; a = a.getParent())
			{
				copyInheritedFrom(a);
			}
		}

		/// <summary>
		/// Copies the inherited properties specified on each node of a chain of ancestors, nearest
		/// first, so the nearest one wins.
		/// </summary>
		public void CopyInheritedPropertiesFrom(ExtendedList<object> chain)
		{
			if (chain == null)
			{
				return;
			}
			foreach (object o in chain)
			{
				copyInheritedFrom(o as ObjectWithAttributes);
			}
		}

		/// <summary>
		/// Copies the inherited properties specified on the source itself (one level only).
		/// </summary>
		public void copyOneLevelAboveFrom(ObjectWithAttributes source)
		{
			copyInheritedFrom(source);
		}

		private void copyInheritedFrom(ObjectWithAttributes a)
		{
			if (a == null || a._properties == null)
			{
				return;
			}
			foreach (int i in PropertyConstants._inheritedOrShouldBeInheritedProperties)
			{
				if (Ids.inherited[i] && a._properties[i] != null && internalGet(i) == null)
				{
					addProperty(i, a._properties[i]);
				}
			}
		}

		protected string getWritingMode()
		{
			Property p = internalGet(Ids.WRITING_MODE);
			if (p == null)
			{
				for (ObjectWithAttributes a = getParent(); a != null && p == null; a = a.getParent())
				{
					p = a.internalGet(Ids.WRITING_MODE);
				}
			}
			string wm = p == null ? null : p.getSpecifiedWithUnits();
			return StringHelper.empty(wm) ? "lr-tb" : wm;
		}

		// =====================================================================
		// source location
		// =====================================================================

		public void setXMLLocation(XMLContext context)
		{
			if (context != null && context.current_itr != null)
			{
				_location_line = context.current_itr.getLineNumber();
				_location_pos = context.current_itr.getLinePosition();
			}
		}

		public void setXMLLocation(int line, int pos)
		{
			_location_line = line;
			_location_pos = pos;
		}

		public int getXMLLocationLine()
		{
			return _location_line;
		}

		public int getXMLLocationPos()
		{
			return _location_pos;
		}

		public string getXMLLocation()
		{
			return "line " + _location_line + " pos " + _location_pos;
		}

		// =====================================================================
		// traits
		// =====================================================================

		/// <summary>
		/// Works out the traits this node draws with from its properties: direction, colors, padding
		/// and borders, and the space before and after it.
		/// </summary>
		public ObjectWithAttributes calcTraits()
		{
			traits_rtl = getRTL();
			Property color = get(Ids.COLOR);
			if (color != null)
			{
				foreground_color = color.getColor(this);
			}
			calcBackgroundTraits();
			padding_top = getPaddingMps(Ids.PADDING_TOP);
			padding_bottom = getPaddingMps(Ids.PADDING_BOTTOM);
			padding_left = getPaddingMps(Ids.PADDING_LEFT);
			padding_right = getPaddingMps(Ids.PADDING_RIGHT);
			calcBorders();
			space_before = getSpaceOptimum(Ids.SPACE_BEFORE);
			space_after = getSpaceOptimum(Ids.SPACE_AFTER);
			invalidateIndentCaches();
			return this;
		}

		public void calcBackgroundTraits()
		{
			Property bg = get(Ids.BACKGROUND_COLOR);
			if (bg != null)
			{
				background_color = bg.getColor(this);
			}
		}

		private int getPaddingMps(int id)
		{
			Property p = get(id);
			if (p == null)
			{
				return 0;
			}
			try
			{
				return p.getMps(this);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		private int getSpaceOptimum(int id)
		{
			Property p = get(id);
			if (p == null)
			{
				return 0;
			}
			try
			{
				return p.get(Ids.OPTIMUM).getMps(this);
			}
			catch (Exception)
			{
				return p.getMps(this);
			}
		}

		/// <summary>
		/// True when the inline-progression direction runs right to left (writing-mode rl-*, or
		/// direction rtl).
		/// </summary>
		public bool getRTL()
		{
			string wm = getWritingMode();
			if (wm.StartsWith("rl"))
			{
				return true;
			}
			Property dir = get(Ids.DIRECTION);
			return dir != null && "rtl".Equals(dir.getSpecifiedWithUnits());
		}

		/// <summary>
		/// text-align with start and end turned into left and right for this node's direction.
		/// </summary>
		public string getTextAlignConsideringWritingMode()
		{
			return alignForDirection(get(Ids.TEXT_ALIGN).getString(this));
		}

		/// <summary>
		/// The alignment of a line for its situation: the last line of a block follows
		/// text-align-last, the first (ibex:text-align-first) and only line (ibex:text-align-only) follow
		/// their own properties where specified, and every other line follows text-align.
		/// </summary>
		public string GetTextAlignConsideringWritingMode(ESituation situation)
		{
			string ta = get(Ids.TEXT_ALIGN).getString(this);
			string s = null;
			switch (situation)
			{
				case ESituation.InitiallyForceLeftAlignment:
					return "left";
				case ESituation.Only:
					s = GetHasPropertyOnThisOrOnSomeParent(Ids.IBEX_TEXT_ALIGN_ONLY) ? get(Ids.IBEX_TEXT_ALIGN_ONLY).getString(this) : null;
					if (s == null || "relative".Equals(s))
					{
						s = lastLineAlign(ta);
					}
					break;
				case ESituation.First:
					s = GetHasPropertyOnThisOrOnSomeParent(Ids.IBEX_TEXT_ALIGN_FIRST) ? get(Ids.IBEX_TEXT_ALIGN_FIRST).getString(this) : null;
					break;
				case ESituation.Last:
					s = lastLineAlign(ta);
					break;
			}
			if (s == null || "relative".Equals(s))
			{
				s = ta;
			}
			return alignForDirection(s);
		}

		/// <summary>
		/// text-align-last; its initial value "relative" follows text-align, except that a justified
		/// block aligns its last line to the start (XSL 1.1, 7.16.10).
		/// </summary>
		private string lastLineAlign(string ta)
		{
			string s = get(Ids.TEXT_ALIGN_LAST).getString(this);
			if (s == null || "relative".Equals(s))
			{
				s = "justify".Equals(ta) ? "start" : ta;
			}
			return s;
		}

		private string alignForDirection(string s)
		{
			bool rtl = getRTL();
			switch (s)
			{
				case "start":
					return rtl ? "right" : "left";
				case "end":
					return rtl ? "left" : "right";
			}
			return s;
		}

		/// <summary>
		/// The start-indent in millipoints, cached until the indents are invalidated.
		/// </summary>
		public int GetIndentStart()
		{
			if (!_cached_before_indent_is_set)
			{
				_cached_before_indent = computeIndent(Ids.START_INDENT, traits_rtl ? Ids.MARGIN_RIGHT : Ids.MARGIN_LEFT, true);
				_cached_before_indent_is_set = true;
			}
			return _cached_before_indent;
		}

		public int GetIndentEnd()
		{
			if (!_cached_after_indent_is_set)
			{
				_cached_after_indent = computeIndent(Ids.END_INDENT, traits_rtl ? Ids.MARGIN_LEFT : Ids.MARGIN_RIGHT, false);
				_cached_after_indent_is_set = true;
			}
			return _cached_after_indent;
		}

		/// <summary>
		/// The computed indent (XSL 1.1 5.3.2): a margin specified without the indent gives the
		/// inherited indent plus the margin, border and padding, or only the margin on a reference
		/// area; an indent not specified here is the parent's computed one.
		/// </summary>
		private int computeIndent(int indent_id, int margin_id, bool start)
		{
			ObjectWithAttributes parent = getParent();
			bool from_parent = internalGet(indent_id) == null && parent != null && !(parent is AReferenceArea) && !(this is AReferenceArea);
			int inherited = from_parent ? (start ? parent.GetIndentStart() : parent.GetIndentEnd()) : 0;
			if (internalGet(indent_id) == null && internalGet(margin_id) != null)
			{
				int edges = this is AReferenceArea ? 0 : (start ? getBorderAndPaddingStart() : getBorderAndPaddingEnd());
				return inherited + internalGet(margin_id).getMps(this) + edges;
			}
			return from_parent ? inherited : get(indent_id).getMps(this);
		}

		public void invalidateIndentCaches()
		{
			_cached_before_indent_is_set = false;
			_cached_after_indent_is_set = false;
		}

		/// <summary>
		/// False for absolutely positioned nodes, whose position ignores start- and end-indent.
		/// </summary>
		public bool GetStartOrEndIndentApplies()
		{
			return !(getAbsolutelyPositioned() == EPositionedByUser.YesAbsolutely);
		}

		public int amountOfLeftMargin()
		{
			return traits_rtl ? getBorderAndPaddingEnd() : getBorderAndPaddingStart();
		}

		// =====================================================================
		// borders and padding
		// =====================================================================

		private void calcBorders()
		{
			FBorders b = new FBorders();
			bool rtl = traits_rtl;
			readSide(b, EBorderSide.Top, Ids.BORDER_TOP_STYLE, Ids.BORDER_TOP_WIDTH, Ids.BORDER_TOP_COLOR);
			readSide(b, EBorderSide.Bottom, Ids.BORDER_BOTTOM_STYLE, Ids.BORDER_BOTTOM_WIDTH, Ids.BORDER_BOTTOM_COLOR);
			readSide(b, EBorderSide.Left, Ids.BORDER_LEFT_STYLE, Ids.BORDER_LEFT_WIDTH, Ids.BORDER_LEFT_COLOR);
			readSide(b, EBorderSide.Right, Ids.BORDER_RIGHT_STYLE, Ids.BORDER_RIGHT_WIDTH, Ids.BORDER_RIGHT_COLOR);
			b.width_start = rtl ? b.width_right : b.width_left;
			b.width_end = rtl ? b.width_left : b.width_right;
			Borders = b;
		}

		private void readSide(FBorders b, EBorderSide side, int style_id, int width_id, int color_id)
		{
			EBorderStyle style = parseBorderStyle(get(style_id));
			int width = 0;
			if (style != EBorderStyle.None && style != EBorderStyle.Hidden)
			{
				Property w = get(width_id);
				width = w == null ? 0 : w.getMps(this);
			}
			Property c = get(color_id);
			FOColour color = c == null ? null : c.getColor(this);
			setSide(b, side, style, width, color);
		}

		private static EBorderStyle parseBorderStyle(Property p)
		{
			string s = p == null ? null : p.getSpecifiedWithUnits();
			switch (s)
			{
				case "hidden": return EBorderStyle.Hidden;
				case "dotted": return EBorderStyle.DOTTED;
				case "dashed": return EBorderStyle.DASHED;
				case "solid": return EBorderStyle.SOLID;
				case "double": return EBorderStyle.DOUBLE;
				case "groove": return EBorderStyle.GROOVE;
				case "ridge": return EBorderStyle.RIDGE;
				case "inset": return EBorderStyle.INSET;
				case "outset": return EBorderStyle.OUTSET;
			}
			return EBorderStyle.None;
		}

		private static void setSide(FBorders b, EBorderSide side, EBorderStyle style, int width, FOColour color)
		{
			switch (side)
			{
				case EBorderSide.Top:
					b.style_top = style; b.width_top = b.width_top_uncollapsed = width; b.color_top = color;
					break;
				case EBorderSide.Bottom:
					b.style_bottom = style; b.width_bottom = b.width_bottom_uncollapsed = width; b.color_bottom = color;
					break;
				case EBorderSide.Left:
					b.style_left = style; b.width_left = b.width_left_uncollapsed = width; b.color_left = color;
					break;
				case EBorderSide.Right:
					b.style_right = style; b.width_right = b.width_right_uncollapsed = width; b.color_right = color;
					break;
			}
		}

		private FBorders ensureBorders()
		{
			if (Borders == null)
			{
				Borders = new FBorders();
			}
			return Borders;
		}

		public FBorders getBorders()
		{
			return Borders;
		}

		public void clearBorders()
		{
			Borders = null;
		}

		public void setBordersToCloneOf(ObjectWithAttributes source)
		{
			Borders = (source == null || source.Borders == null) ? null : (FBorders)source.Borders.Clone();
		}

		public void setBordersWidthsToZero()
		{
			if (Borders != null)
			{
				Borders.setBordersWidthsToZero();
			}
		}

		public void setBordersCollapsedToCells(bool collapsed)
		{
			_borders_are_collapsed_to_cells = collapsed;
		}

		/// <summary>
		/// Sets the style of one side; a side with no visible style gets no width.
		/// </summary>
		public void setBorder(EBorderSide side, EBorderStyle style)
		{
			FBorders b = ensureBorders();
			int width = (style == EBorderStyle.None || style == EBorderStyle.Hidden) ? 0 : getSideWidth(b, side);
			setSide(b, side, style, width, getSideColor(b, side));
			updateStartEnd(b, traits_rtl);
		}

		public void setBorder(EBorderSide side, EBorderStyle style, int width, bool rtl)
		{
			FBorders b = ensureBorders();
			setSide(b, side, style, width, getSideColor(b, side));
			updateStartEnd(b, rtl);
		}

		/// <summary>
		/// Sets one side of a border resolved for a collapsed table. The uncollapsed width is kept, and
		/// top and bottom borders are held per column offset.
		/// </summary>
		public void setBorder(EBorderSide side, EBorderStyle style, int width, FOColour color, int offset, bool rtl)
		{
			FBorders b = ensureBorders();
			if (side == EBorderSide.Top || side == EBorderSide.Bottom)
			{
				FBorders f = b;
				while (f != null && f.column_offset != offset)
				{
					f = f.next;
				}
				if (f == null)
				{
					f = (FBorders)b.Clone();
					f.next = b.next;
					f.column_offset = offset;
					b.next = f;
				}
				b = f;
			}
			switch (side)
			{
				case EBorderSide.Top: b.style_top = style; b.width_top = width; b.color_top = color; break;
				case EBorderSide.Bottom: b.style_bottom = style; b.width_bottom = width; b.color_bottom = color; break;
				case EBorderSide.Left: b.style_left = style; b.width_left = width; b.color_left = color; break;
				case EBorderSide.Right: b.style_right = style; b.width_right = width; b.color_right = color; break;
			}
			updateStartEnd(b, rtl);
		}

		public void setBorder_SideWidth(EBorderSide side, int width)
		{
			FBorders b = ensureBorders();
			switch (side)
			{
				case EBorderSide.Top: b.width_top = width; break;
				case EBorderSide.Bottom: b.width_bottom = width; break;
				case EBorderSide.Left: b.width_left = width; break;
				case EBorderSide.Right: b.width_right = width; break;
			}
			updateStartEnd(b, traits_rtl);
		}

		private static void updateStartEnd(FBorders b, bool rtl)
		{
			b.width_start = rtl ? b.width_right : b.width_left;
			b.width_end = rtl ? b.width_left : b.width_right;
		}

		private static int getSideWidth(FBorders b, EBorderSide side)
		{
			switch (side)
			{
				case EBorderSide.Top: return b.width_top_uncollapsed;
				case EBorderSide.Bottom: return b.width_bottom_uncollapsed;
				case EBorderSide.Left: return b.width_left_uncollapsed;
				default: return b.width_right_uncollapsed;
			}
		}

		private static FOColour getSideColor(FBorders b, EBorderSide side)
		{
			switch (side)
			{
				case EBorderSide.Top: return b.color_top;
				case EBorderSide.Bottom: return b.color_bottom;
				case EBorderSide.Left: return b.color_left;
				default: return b.color_right;
			}
		}

		public EBorderCollapsedFrom getBorderEndFrom()
		{
			return Borders == null ? EBorderCollapsedFrom.Cell : Borders.from_end;
		}

		public bool getHasAnyBorders()
		{
			return Borders != null && Borders.getHasAnyNonZero();
		}

		public bool getHasBackgroundColorOrImage()
		{
			if (background_color != null && !background_color.getIsTransparent())
			{
				return true;
			}
			Property img = get(Ids.BACKGROUND_IMAGE);
			string s = img == null ? null : img.getSpecifiedWithUnits();
			return !StringHelper.empty(s) && !"none".Equals(s);
		}

		public virtual int getBorderBeforeWidth()
		{
			return Borders == null ? 0 : Borders.width_top;
		}

		public virtual int getBorderAfterWidth()
		{
			return Borders == null ? 0 : Borders.width_bottom;
		}

		public virtual int getBorderStartWidth()
		{
			return Borders == null ? 0 : Borders.width_start;
		}

		public int getBorderWidthEnd()
		{
			return Borders == null ? 0 : Borders.width_end;
		}

		public int getHeightOfBottomBorder()
		{
			return Borders == null ? 0 : Borders.getMaxBorderWidthAfter();
		}

		public int getHeightOfBottomBorderUncollapsed()
		{
			return Borders == null ? 0 : Borders.getMaxBorderWidthAfterUncollapsed();
		}

		public int getHeightOfTopBorderUncollapsed()
		{
			return Borders == null ? 0 : Borders.getMaxBorderWidthBeforeUncollapsed();
		}

		public int getPaddingBefore()
		{
			return padding_top;
		}

		public int getPaddingAfter()
		{
			return padding_bottom;
		}

		public int getPaddingStart()
		{
			return traits_rtl ? padding_right : padding_left;
		}

		public int getPaddingEnd()
		{
			return traits_rtl ? padding_left : padding_right;
		}

		public int getBorderAndPaddingBefore()
		{
			return getBorderBeforeWidth() + padding_top;
		}

		public int getBorderAndPaddingAfter()
		{
			return getBorderAfterWidth() + padding_bottom;
		}

		public int getBorderAndPaddingStart()
		{
			return getBorderStartWidth() + getPaddingStart();
		}

		public int getBorderAndPaddingEnd()
		{
			return getBorderWidthEnd() + getPaddingEnd();
		}

		/// <summary>
		/// Borders and padding in the inline-progression direction (start plus end).
		/// </summary>
		public int getBorderAndPaddingInline()
		{
			return getBorderAndPaddingStart() + getBorderAndPaddingEnd();
		}

		/// <summary>
		/// Borders and padding in the block-progression direction (before plus after).
		/// </summary>
		public int getBorderAndPaddingBlock()
		{
			return getBorderAndPaddingBefore() + getBorderAndPaddingAfter();
		}

		public int getBordersAndPaddingBlockProgressionDimension()
		{
			return getBorderAndPaddingBlock();
		}

		public int getTotalBordersAndPaddingInlineDirection()
		{
			return getBorderAndPaddingInline();
		}

		/// <summary>
		/// Whether the before border is drawn again on a part of this node after a page break
		/// (border-before-width.conditionality="retain").
		/// </summary>
		public bool getRetainBeforeBorderOnSplit()
		{
			return getRetain(Ids.BORDER_BEFORE_WIDTH);
		}

		public bool GetRetainAfterBorderOnSplit()
		{
			return getRetain(Ids.BORDER_AFTER_WIDTH);
		}

		public bool getRetainStartBorderOnSplit()
		{
			return getRetain(Ids.BORDER_START_WIDTH);
		}

		public bool getRetainEndBorderOnSplit()
		{
			return getRetain(Ids.BORDER_END_WIDTH);
		}

		private bool getRetain(int id)
		{
			Property p = get(id);
			if (p is properties.compound.BorderWidthLengthConditionalProperty b)
			{
				return b.getRetain();
			}
			return false;
		}

		// =====================================================================
		// containing objects
		// =====================================================================

		private T findAncestor<T>() where T : class
		{
			for (ObjectWithAttributes a = getParent(); a != null; a = a.getParent())
			{
				if (a is T t)
				{
					return t;
				}
			}
			return null;
		}

		public FORegion getContainingRegion()
		{
			return findAncestor<FORegion>();
		}

		public FORegion getParentRegion()
		{
			return findAncestor<FORegion>();
		}

		public ObjectWithAttributes getContainingReferenceArea()
		{
			for (ObjectWithAttributes a = getParent(); a != null; a = a.getParent())
			{
				if (a is AReferenceArea)
				{
					return a;
				}
			}
			return null;
		}

		public NormalFlowReferenceArea getContainingNFRA()
		{
			return findAncestor<NormalFlowReferenceArea>();
		}

		public FLogicalPage getContainingPage()
		{
			return findAncestor<FLogicalPage>();
		}

		public FOPageSequence getContainingPageSequence()
		{
			return findAncestor<FOPageSequence>();
		}

		public FOTable getContainingTable()
		{
			return findAncestor<FOTable>();
		}

		public FOTableBody getContainingTableBody()
		{
			return findAncestor<FOTableBody>();
		}

		public FOTableCell getContainingCell()
		{
			return findAncestor<FOTableCell>();
		}

		public FOTableRow getParentAsRowOrNull()
		{
			return getParent() as FOTableRow;
		}

		public FOListBlock getContainingListBlock()
		{
			return findAncestor<FOListBlock>();
		}

		/// <summary>
		/// The nearest list block above this node which does not itself hold the property being
		/// parsed, so that a list function in a property inherited from a list block is worked out
		/// against the list block above it.
		/// </summary>
		public ObjectWithAttributes getContainingListBlock(Property being_parsed)
		{
			for (ObjectWithAttributes a = getParent(); a != null; a = a.getParent())
			{
				if (a is FOListBlock && (being_parsed == null || !a.getHasThisInstanceOfAProperty(being_parsed)))
				{
					return a;
				}
			}
			return null;
		}

		public FFOLine getContainingLine()
		{
			return findAncestor<FFOLine>();
		}

		public BlockLevelNode getContainingBlockLevelNode()
		{
			return findAncestor<BlockLevelNode>();
		}

		/// <summary>
		/// This node and its ancestors up to and including its region, the region first.
		/// </summary>
		public ExtendedList<ObjectWithAttributes> getParentsToRegion()
		{
			ExtendedList<ObjectWithAttributes> list = new ExtendedList<ObjectWithAttributes>();
			for (ObjectWithAttributes a = this; a != null; a = a.getParent())
			{
				list.push_front(a);
				if (a is FORegion)
				{
					break;
				}
			}
			return list;
		}

		public bool getInsideABasicLink()
		{
			return this is FOBasicLink || findAncestor<FOBasicLink>() != null;
		}

		/// <summary>
		/// The internal-destination of the basic-link this node is in, or null when the link has none
		/// (an external hyperlink) or there is no link.
		/// </summary>
		public string getHyperlinkInternalDestination()
		{
			ObjectWithAttributes link = this is FOBasicLink ? this : findAncestor<FOBasicLink>();
			if (link == null || !link.GetHasPropertyNotInherited(Ids.INTERNAL_DESTINATION))
			{
				return null;
			}
			string s = link.get(Ids.INTERNAL_DESTINATION).getSpecifiedWithUnits();
			return StringHelper.empty(s) ? null : s;
		}

		// =====================================================================
		// positions
		// =====================================================================

		/// <summary>
		/// Vertical offset of this node's allocation rectangle from the content rectangle of the given
		/// ancestor; an ancestor which is not above this node gives the offset from the top.
		/// </summary>
		private int offsetVFrom(ObjectWithAttributes ancestor)
		{
			int v = allocation_offset_top_edge;
			for (ObjectWithAttributes a = getParent(); a != null && a != ancestor; a = a.getParent())
			{
				v += a.allocation_offset_top_edge + a.content_offset_top_edge;
			}
			return v;
		}

		private int offsetHFrom(ObjectWithAttributes ancestor)
		{
			int h = allocation_offset_left_edge;
			for (ObjectWithAttributes a = getParent(); a != null && a != ancestor; a = a.getParent())
			{
				h += a.allocation_offset_left_edge + a.content_offset_left_edge;
			}
			return h;
		}

		private ObjectWithAttributes referenceAreaFor(AreaStack stack)
		{
			ObjectWithAttributes r = getContainingReferenceArea();
			if (r == null && stack != null)
			{
				r = stack.getReferenceArea();
			}
			return r;
		}

		public int getCumulativeOffsetFromReferenceAreaV(AreaStack stack)
		{
			return offsetVFrom(referenceAreaFor(stack));
		}

		/// <summary>
		/// Offset from the containing reference area; with space_remaining, the room left below this
		/// node's top in that area instead.
		/// </summary>
		public int getCumulativeOffsetFromReferenceAreaV(bool include_own_offset, bool space_remaining)
		{
			ObjectWithAttributes r = getContainingReferenceArea();
			int v = offsetVFrom(r);
			if (!include_own_offset)
			{
				v -= allocation_offset_top_edge;
			}
			if (space_remaining)
			{
				return r == null ? 0 : r.content_block_progression_dimension - v;
			}
			return v;
		}

		public int getCumulativeOffsetFromReferenceAreaH(AreaStack stack)
		{
			return offsetHFrom(referenceAreaFor(stack));
		}

		public int getCumulativeOffsetFromRegionV(AreaStack stack)
		{
			ObjectWithAttributes r = getContainingRegion();
			if (r == null && stack != null)
			{
				r = stack.getRegion();
			}
			return offsetVFrom(r);
		}

		public int getCumulativeOffsetFromRegionH(AreaStack stack)
		{
			ObjectWithAttributes r = getContainingRegion();
			if (r == null && stack != null)
			{
				r = stack.getRegion();
			}
			return offsetHFrom(r);
		}

		public int getCumulativeOffsetFromNFRA_V()
		{
			return offsetVFrom(getContainingNFRA());
		}

		public int getCumulativeOffsetFromTableBody(AreaStack stack)
		{
			return offsetVFrom(getContainingTableBody());
		}

		/// <summary>
		/// True when the vertical extents of this node and the other node, measured in the same
		/// reference area, overlap.
		/// </summary>
		public bool getOverlapsVertically(AreaStack stack, ObjectWithAttributes other)
		{
			if (other == null)
			{
				return false;
			}
			int top = getCumulativeOffsetFromReferenceAreaV(stack);
			int bottom = top + allocation_block_progression_dimension;
			int otop = other.getCumulativeOffsetFromReferenceAreaV(stack);
			int obottom = otop + other.allocation_block_progression_dimension;
			return top < obottom && otop < bottom;
		}

		/// <summary>
		/// <summary>
		/// True when the point (in millipoints, y measured downward, relative to this node's content
		/// rectangle) lies in that rectangle.
		/// </summary>
		public bool containsPoint(XY point)
		{
			return point.ax >= 0 && point.ax <= content_ipd
				&& point.ay >= 0 && point.ay <= content_block_progression_dimension;
		}

		public void offsetObject(int x, int y)
		{
			allocation_offset_left_edge += x;
			allocation_offset_top_edge += y;
		}

		public FTransform getTransformToContainingRegion()
		{
			return transformTo(getContainingRegion());
		}

		public FTransform getTransformToContainingMainReferenceArea()
		{
			return transformTo(findAncestor<MainReferenceArea>());
		}

		/// <summary>
		/// The transform from this node's allocation rectangle to the content rectangle of the
		/// ancestor, built like the allocation and content transforms used when writing (PDF y upward).
		/// </summary>
		private FTransform transformTo(ObjectWithAttributes ancestor)
		{
			ExtendedList<ObjectWithAttributes> chain = new ExtendedList<ObjectWithAttributes>();
			for (ObjectWithAttributes a = getParent(); a != null && a != ancestor; a = a.getParent())
			{
				chain.push_front(a);
			}
			FTransform t = new FTransform(1, 0, 0, 1, 0, 0);
			t.transformed_object = ancestor;
			foreach (ObjectWithAttributes a in chain)
			{
				t.MultiplyInPlace(1, 0, 0, 1, a.allocation_offset_left_edge, -a.allocation_offset_top_edge);
				if (a.content_rotation_ccw_degrees == 0f)
				{
					t.MultiplyInPlace(1, 0, 0, 1, a.content_offset_left_edge, -a.content_offset_top_edge);
				}
				else
				{
					t.MultiplyInPlace(a.content_origin_offset_x, -a.content_origin_offset_y, a.content_rotation_ccw_degrees);
				}
			}
			t.MultiplyInPlace(1, 0, 0, 1, allocation_offset_left_edge, -allocation_offset_top_edge);
			t.transformed_object = this;
			return t;
		}

		/// <summary>
		/// reference-orientation in degrees, one of 0, 90, 180 and 270 (negative values are turned
		/// into their positive equivalents).
		/// </summary>
		public int getReferenceOrientation()
		{
			Property p = get(Ids.REFERENCE_ORIENTATION);
			int r = 0;
			if (p != null)
			{
				string s = p.getSpecifiedWithUnits();
				double d;
				if (s != null && double.TryParse(s.Replace("deg", ""), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
				{
					r = (int)d;
				}
			}
			r %= 360;
			if (r < 0)
			{
				r += 360;
			}
			return r;
		}

		/// <summary>
		/// The reference-orientation, logging and ignoring a value that is not a multiple of 90.
		/// </summary>
		public int getRotationDegreesChecked()
		{
			int r = getReferenceOrientation();
			if (r % 90 != 0)
			{
				Logger.getLogger().warning(getXMLLocation() + " reference-orientation must be a multiple of 90, using 0");
				return 0;
			}
			return r;
		}

		public bool getRotationDegrees(int a, int b)
		{
			int r = getRotationDegreesChecked();
			return r == a || r == b;
		}

		/// <summary>
		/// Sum of the reference-orientations of this node and its ancestors below the region.
		/// </summary>
		public int getCumulativeRotationDegreesFromRegion()
		{
			int r = 0;
			for (ObjectWithAttributes a = this; a != null && !(a is FORegion); a = a.getParent())
			{
				if (a.GetHasPropertyNotInherited(Ids.REFERENCE_ORIENTATION))
				{
					r += a.getRotationDegreesChecked();
				}
			}
			return r % 360;
		}

		// =====================================================================
		// dimensions
		// =====================================================================

		/// <summary>
		/// Unless the dimension is locked, recomputes it (recalcOwnBPDAfterLockCheck, from the content
		/// or, in the derived classes, from the children); returns the new dimension.
		/// </summary>
		public virtual int recalculateOwnBlockProgressionDimension(FRenderingContext rc)
		{
			if (!_bpdLocked)
			{
				recalcOwnBPDAfterLockCheck(rc);
			}
			return allocation_block_progression_dimension;
		}

		public void setBPDLocked(bool locked)
		{
			_bpdLocked = locked;
		}

		public bool getBPDLocked()
		{
			return _bpdLocked;
		}

		/// <summary>
		/// True when block-progression-dimension (or height) is specified on this node with a length
		/// for its optimum or minimum.
		/// </summary>
		public bool getHasBPDProperty()
		{
			if (!GetHasPropertyNotInherited(Ids.BLOCK_PROGRESSION_DIMENSION))
			{
				return false;
			}
			Property p = get(Ids.BLOCK_PROGRESSION_DIMENSION);
			return !p.get(Ids.OPTIMUM).getIsAuto(this) || !p.get(Ids.MINIMUM).getIsAuto(this);
		}

		public bool getHasHeightProperty()
		{
			return getHasBPDProperty();
		}

		/// <summary>
		/// Applies a specified block-progression-dimension to the allocation: the minimum (and a
		/// length optimum) make it at least that tall, and unless only growing is asked for, a length
		/// maximum makes it at most that tall. The content dimension follows.
		/// </summary>
		public void setBlockProgressionDimensionIfSpecified(bool grow_only)
		{
			if (!getHasBPDProperty() && !(GetHasPropertyNotInherited(Ids.BLOCK_PROGRESSION_DIMENSION)))
			{
				return;
			}
			Property p = get(Ids.BLOCK_PROGRESSION_DIMENSION);
			int bp = getBordersAndPaddingBlockProgressionDimension();
			int height = allocation_block_progression_dimension;
			Property opt = p.get(Ids.OPTIMUM);
			Property min = p.get(Ids.MINIMUM);
			Property max = p.get(Ids.MAXIMUM);
			if (!min.getIsAuto(this))
			{
				height = Math.Max(height, min.getMps(this) + bp);
			}
			if (!opt.getIsAuto(this))
			{
				height = Math.Max(height, opt.getMps(this) + bp);
			}
			if (!grow_only && !max.getIsAuto(this))
			{
				height = Math.Min(height, max.getMps(this) + bp);
			}
			if (height != allocation_block_progression_dimension)
			{
				allocation_block_progression_dimension = height;
				content_block_progression_dimension = height - bp;
			}
		}

		/// <summary>
		/// Caps a width at what the parent's content width leaves after this node's start
		/// position; an absolutely positioned node is not capped.
		/// </summary>
		public int getMaxWidthFitsWithinParentWidth(bool is_absolutely_positioned, int width)
		{
			if (is_absolutely_positioned)
			{
				return width;
			}
			ObjectWithAttributes parent = getParent();
			while (parent is AnObjectWhichDoesNotCreateAreas)
			{
				parent = parent.getParent();
			}
			if (parent == null || parent.content_ipd <= 0)
			{
				return width;
			}
			int available = parent.content_ipd - allocation_offset_left_edge;
			return Math.Min(width, available);
		}

		/// <summary>
		/// Copies the area fields (and, when asked, the colors and the borders) of another node.
		/// Returns this node, so that calls can be chained.
		/// </summary>
		public ObjectWithAttributes setAreaFieldsAndColorsFrom(ObjectWithAttributes source, bool copy_colors, bool copy_borders)
		{
			if (getParent() != source)
			{
				// offsets are relative to the parent: an area taking the fields of the area it
				// sits in (a region's main reference area) stays at the parent's origin
				allocation_offset_left_edge = source.allocation_offset_left_edge;
				allocation_offset_top_edge = source.allocation_offset_top_edge;
			}
			allocation_ipd = source.allocation_ipd;
			allocation_block_progression_dimension = source.allocation_block_progression_dimension;
			content_offset_left_edge = source.content_offset_left_edge;
			content_offset_top_edge = source.content_offset_top_edge;
			content_ipd = source.content_ipd;
			content_block_progression_dimension = source.content_block_progression_dimension;
			content_origin_offset_x = source.content_origin_offset_x;
			content_origin_offset_y = source.content_origin_offset_y;
			content_rotation_ccw_degrees = source.content_rotation_ccw_degrees;
			padding_top = source.padding_top;
			padding_bottom = source.padding_bottom;
			padding_left = source.padding_left;
			padding_right = source.padding_right;
			traits_rtl = source.traits_rtl;
			z_index = source.z_index;
			transform_basis = source.transform_basis;
			XmlLang = source.XmlLang;
			if (copy_colors)
			{
				background_color = source.background_color;
				foreground_color = source.foreground_color;
			}
			if (copy_borders)
			{
				setBordersToCloneOf(source);
			}
			return this;
		}

		// =====================================================================
		// parts of a node split over pages or columns
		// =====================================================================

		public void setPart(EPart part)
		{
			_part = part;
		}

		public EPart getPart()
		{
			return _part;
		}

		public bool getHasBeenSplit()
		{
			return _part != EPart.all;
		}

		/// <summary>
		/// True for the first part of a split node.
		/// </summary>
		public bool getIsLeadingPart()
		{
			return _part == EPart.head;
		}

		/// <summary>
		/// True for the last part of a split node.
		/// </summary>
		public bool getIsTrailingPart()
		{
			return _part == EPart.tail;
		}

		/// <summary>
		/// True for an unsplit node and for the first part of a split one.
		/// </summary>
		public bool getIsFirst()
		{
			return _part == EPart.all || _part == EPart.head;
		}

		/// <summary>
		/// True for an unsplit node and for the last part of a split one.
		/// </summary>
		public bool getIsLastPart()
		{
			return _part == EPart.all || _part == EPart.tail;
		}

		/// <summary>
		/// Set once the whole element has been read, so the last child read is known to be the last.
		/// </summary>
		public void setCompletelyLoaded(bool loaded)
		{
			_completelyLoaded = loaded;
		}

		public bool getCompletelyLoaded()
		{
			return _completelyLoaded;
		}

		/// <summary>
		/// Space before the first child is not passed up through a reference area or a non-zero
		/// border or padding before (XSL 1.1, 4.3.1).
		/// </summary>
		public bool getIsFencedAtTop()
		{
			return this is AReferenceArea || getBorderAndPaddingBefore() != 0;
		}

		public bool getIsFencedAtBottom()
		{
			return this is AReferenceArea || getBorderAndPaddingAfter() != 0;
		}

		// =====================================================================
		// keeps and breaks
		// =====================================================================

		/// <summary>
		/// Strength of a keep component: 0 for auto, the integer given, and 999999 for always.
		/// </summary>
		private int keepStrength(int keep_id, int component_id)
		{
			Property keep = get(keep_id);
			if (keep == null)
			{
				return 0;
			}
			Property p;
			try
			{
				p = keep.get(component_id);
			}
			catch (Exception)
			{
				p = keep;
			}
			string s = p.getSpecifiedWithUnits();
			if (StringHelper.empty(s) || "auto".Equals(s))
			{
				return 0;
			}
			if ("always".Equals(s) || "true".Equals(s))
			{
				return Strengths.ALWAYS;
			}
			double d;
			if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
			{
				return Math.Max(0, (int)d);
			}
			return 0;
		}

		private int pageOrColumnStrength(int keep_id)
		{
			return Math.Max(keepStrength(keep_id, Ids.WITHIN_PAGE), keepStrength(keep_id, Ids.WITHIN_COLUMN));
		}

		public int getKeepWithNextStrength()
		{
			return pageOrColumnStrength(Ids.KEEP_WITH_NEXT);
		}

		public int getKeepWithPrevStrength()
		{
			return pageOrColumnStrength(Ids.KEEP_WITH_PREVIOUS);
		}

		public int getKeepWithNextStrengthWithinLine()
		{
			return keepStrength(Ids.KEEP_WITH_NEXT, Ids.WITHIN_LINE);
		}

		public int getKeepWithPrevStrengthWithinLine()
		{
			return keepStrength(Ids.KEEP_WITH_PREVIOUS, Ids.WITHIN_LINE);
		}

		public bool getHasKeepWithNextWithinPageOrColumn()
		{
			return getKeepWithNextStrength() > 0;
		}

		public bool getKeepWithNextOnPageOrColumn()
		{
			return getKeepWithNextStrength() > 0;
		}

		public bool getHasKeepWithPrevWithinPageOrColumn()
		{
			return getKeepWithPrevStrength() > 0;
		}

		public bool getHasKeepWithPrevWithinPage()
		{
			return keepStrength(Ids.KEEP_WITH_PREVIOUS, Ids.WITHIN_PAGE) > 0;
		}

		public bool getKeepWithPrevWithinColumn()
		{
			return keepStrength(Ids.KEEP_WITH_PREVIOUS, Ids.WITHIN_COLUMN) > 0;
		}

		/// <summary>
		/// True when keep-together holds this node within a page or column and the node fits in the
		/// space given; a node taller than that is split anyway.
		/// </summary>
		public bool getKeepTogetherInPageOrColumn(FRenderingContext rc, int available_mps)
		{
			if (pageOrColumnStrength(Ids.KEEP_TOGETHER) == 0)
			{
				return false;
			}
			return allocation_block_progression_dimension <= available_mps;
		}

		/// <summary>
		/// A keep-with-next specified on an inline applies to its last child.
		/// </summary>
		public void setKeepOnLastChildOfInline(ObjectWithAttributes inline)
		{
			if (inline != null && inline.GetHasPropertyNotInherited(Ids.KEEP_WITH_NEXT) && !GetHasPropertyNotInherited(Ids.KEEP_WITH_NEXT))
			{
				addProperty(Ids.KEEP_WITH_NEXT, inline.internalGet(Ids.KEEP_WITH_NEXT));
			}
		}

		public EBreakType getPageOrColumnBreakBefore()
		{
			return breakType(Ids.BREAK_BEFORE, EBreakType.page_before);
		}

		public EBreakType getPageOrColumnBreakAfter()
		{
			return breakType(Ids.BREAK_AFTER, EBreakType.page_after);
		}

		private EBreakType breakType(int id, EBreakType page)
		{
			if (!GetHasPropertyNotInherited(id))
			{
				return EBreakType.None;
			}
			switch (get(id).getSpecifiedWithUnits())
			{
				case "column": return EBreakType.column;
				case "page": return page;
				case "even-page": return EBreakType.even_page;
				case "odd-page": return EBreakType.odd_page;
			}
			return EBreakType.None;
		}

		/// <summary>
		/// Number of columns this node spans: int.MaxValue for span="all", 1 for none.
		/// </summary>
		public int getSpan()
		{
			string s = get(Ids.SPAN).getSpecifiedWithUnits();
			if ("all".Equals(s))
			{
				return int.MaxValue;
			}
			int n;
			if (s != null && int.TryParse(s, out n) && n > 0)
			{
				return n;
			}
			return 1;
		}

		public ESpanType getSpanType()
		{
			return "all".Equals(get(Ids.SPAN).getSpecifiedWithUnits()) ? ESpanType.all : ESpanType.none;
		}

		public int getOrphans()
		{
			return get(Ids.ORPHANS).getInteger(this);
		}

		public int getWidows()
		{
			return get(Ids.WIDOWS).getInteger(this);
		}

		// =====================================================================
		// absolute positioning
		// =====================================================================

		public EPositionedByUser getAbsolutelyPositioned()
		{
			if (!GetHasPropertyNotInherited(Ids.ABSOLUTE_POSITION))
			{
				return EPositionedByUser.No;
			}
			string s = get(Ids.ABSOLUTE_POSITION).getSpecifiedWithUnits();
			return ("absolute".Equals(s) || "fixed".Equals(s)) ? EPositionedByUser.YesAbsolutely : EPositionedByUser.No;
		}

		public bool getIsAbsolutelyPositioned()
		{
			return getAbsolutelyPositioned() == EPositionedByUser.YesAbsolutely;
		}

		// =====================================================================
		// floats held by a reference area
		// =====================================================================

		public ExtendedList<object> getFloatsDescendantFromThisRefArea()
		{
			return _floats_contained_in_this_ref_area;
		}

		/// <summary>
		/// Adds a float to those this reference area holds; false when it is there already.
		/// </summary>
		public bool addFloatToReferenceArea(ObjectWithAttributes flot)
		{
			if (_floats_contained_in_this_ref_area == null)
			{
				_floats_contained_in_this_ref_area = new ExtendedList<object>();
			}
			if (_floats_contained_in_this_ref_area.contains(flot))
			{
				return false;
			}
			_floats_contained_in_this_ref_area.push_back(flot);
			return true;
		}

		public void clearFloatsContainedInThisReferenceArea()
		{
			_floats_contained_in_this_ref_area = null;
		}

		/// <summary>
		/// After a split, drops the floats which now belong to the part split off (no longer below
		/// this node).
		/// </summary>
		public void removeFloatsForBlocksSplitOff()
		{
			if (_floats_contained_in_this_ref_area == null)
			{
				return;
			}
			ExtendedList<object> kept = new ExtendedList<object>();
			foreach (object o in _floats_contained_in_this_ref_area)
			{
				for (ObjectWithAttributes a = (o as ObjectWithAttributes)?.getParent(); a != null; a = a.getParent())
				{
					if (a == this)
					{
						kept.push_back(o);
						break;
					}
				}
			}
			_floats_contained_in_this_ref_area = kept;
		}

		/// <summary>
		/// The lowest bottom edge, measured from this reference area, of the floats on one side
		/// ("start", "end", "inside" or "outside"); 0 when there are none.
		/// </summary>
		public int getBottomOfLowestFloat(FRenderingContext rc, string side)
		{
			int lowest = 0;
			if (_floats_contained_in_this_ref_area == null)
			{
				return lowest;
			}
			foreach (object o in _floats_contained_in_this_ref_area)
			{
				if (!(o is FOFloatBase f))
				{
					continue;
				}
				bool match;
				switch (side)
				{
					case "start": match = traits_rtl ? f.getIsEffectivelyRight(rc) : f.getIsEffectivelyLeft(rc); break;
					case "end": match = traits_rtl ? f.getIsEffectivelyLeft(rc) : f.getIsEffectivelyRight(rc); break;
					case "inside": match = f.getIsInside(); break;
					case "outside": match = f.getIsOutside(); break;
					default: match = false; break;
				}
				if (match)
				{
					lowest = Math.Max(lowest, f.offsetVFrom(this) + f.allocation_block_progression_dimension);
				}
			}
			return lowest;
		}

		// =====================================================================
		// markers and change bars
		// =====================================================================

		public ExtendedMap<object, object> getMarkers()
		{
			return _markers;
		}

		/// <summary>
		/// Adds a marker to this node's markers, under its marker-class-name.
		/// </summary>
		public void addMarker(FOMarker marker)
		{
			string name = marker.get(Ids.MARKER_CLASS_NAME).getSpecifiedWithUnits();
			if (StringHelper.empty(name))
			{
				Logger.getLogger().warning(marker.getXMLLocation() + " fo:marker has no marker-class-name");
				return;
			}
			if (_markers == null)
			{
				_markers = new ExtendedMap<object, object>();
			}
			ExtendedList<object> list = (ExtendedList<object>)_markers.getObject(name);
			if (list == null)
			{
				list = new ExtendedList<object>();
				_markers.setObject(name, list);
			}
			list.push_back(marker);
		}

		public void moveMarkersFrom(ObjectWithAttributes source)
		{
			if (source == null || source._markers == null)
			{
				return;
			}
			_markers = source._markers;
			source._markers = null;
		}

		/// <summary>
		/// The change-bar generation in force where this node was read, or -1 when there was none.
		/// </summary>
		public int getChangeBarPrevailingGeneration()
		{
			return _changeBarPrevailingGeneration;
		}

		// =====================================================================
		// PDF
		// =====================================================================

		/// <summary>
		/// The structure tag for PDF/UA: the role given on this node, or the default tag when it has
		/// none or role attributes are to be ignored.
		/// </summary>
		public string GetTag(FRenderingContext rc, string default_tag)
		{
			if (rc != null && rc.PDFUANode != null && rc.PDFUANode.bIgnoreRoleAttributes)
			{
				return default_tag;
			}
			if (!GetHasPropertyNotInherited(Ids.ROLE))
			{
				return default_tag;
			}
			string role = get(Ids.ROLE).getSpecifiedWithUnits();
			return (StringHelper.empty(role) || "none".Equals(role)) ? default_tag : role;
		}

		/// <summary>
		/// Marks this node as disposed: its object number turns negative.
		/// </summary>
		public void negateObjectNumber()
		{
			if (ObjectNumberInternal > 0)
			{
				ObjectNumberInternal = -ObjectNumberInternal;
			}
		}

		/// <summary>
		/// The id property of this node, or null.
		/// </summary>
		public virtual string id()
		{
			if (!GetHasPropertyNotInherited(Ids.ID))
			{
				return null;
			}
			string s = get(Ids.ID).getSpecifiedWithUnits();
			return StringHelper.empty(s) ? null : s;
		}

		// =====================================================================
		// overridden by the derived classes
		// =====================================================================

		public virtual void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
		{
			allocation_block_progression_dimension = content_block_progression_dimension + getBordersAndPaddingBlockProgressionDimension();
			setBlockProgressionDimensionIfSpecified(false);
		}

		public virtual string getDescriptionForErrorMessages()
		{
			return GetType().Name;
		}

		public virtual bool getHeightPropertyAppliesToThisElement() { return false; }
		public virtual bool getShouldBreakAfterOnThisObjectBePromoted(ObjectWithAttributes child) { return false; }
		public virtual bool getCanContainCharacterData() { return false; }
		public virtual bool getCanContainBlockLevelChildren() { return false; }
		public virtual bool getCanContainInlineLevelChildren() { return false; }
		public virtual bool getAllowsText() { return false; }
		public virtual bool getHasMoreThanOneBlockHorizontally() { return false; }
		protected virtual bool getApplyTableHeightAlgorithms() { return false; }
		public virtual bool getGeneratesAnyAreasOtherThanChildren() { return true; }
		public virtual bool getBDPCanBeRecalculated() { return true; }
		public virtual int getAdditionalCostIfLastElementOnPage(bool head_is_leading_part) { return 0; }
		public virtual void postBPDCalculation() { }
		public virtual bool GetFollowingSiblingIsBlockAreaWhichIsNotLineArea() { return false; }

		/// <summary>
		/// A shallow copy: the copy shares the properties and gets its own borders.
		/// </summary>
		public virtual object Clone()
		{
			ObjectWithAttributes c = (ObjectWithAttributes)MemberwiseClone();
			if (Borders != null)
			{
				c.Borders = (FBorders)Borders.Clone();
			}
			return c;
		}

		/// <summary>
		/// The border lines of this node, for writing.
		/// </summary>
		public virtual FSegmentListWrapper GetBordersOnly(FRenderingContext rc, AreaStack stack)
		{
			FSegmentListWrapper segments = new FSegmentListWrapper(rc);
			if (getHasAnyBorders())
			{
				ibex4.utils.creators.BorderCreatorFactory.Create(rc, this, segments).CreateBorders(rc, stack, this, 0, 0, 0);
			}
			return segments;
		}

		/// <summary>
		/// The background of this node, for writing.
		/// </summary>
		public virtual void getBackgroundOnly(FRenderingContext rc, TransformationStack tstack, FSegmentListWrapper segment_list_holder, ExtendedList<object> background_image_list)
		{
			if (getHasBackgroundColorOrImage())
			{
				new ibex4.utils.creators.BackgroundCreator(rc, this, segment_list_holder, background_image_list).createBackground(rc, tstack, this, 0, 0);
			}
		}
	}
}
