/*
 * Stores a property value as raw text (_specified) with a type tag (_type) and converts it on
 * request into integers, doubles, millipoint lengths (mps), points or strings for the object that
 * owns it. Most getters first call parseIfRequired, which runs the expression parser on
 * Expression-typed values. It keeps the original expression so later calls can restore and
 * re-evaluate it against another container. Relative units (em and percentages) are resolved by
 * walking the container's parent chain to an object whose font size or dimensions give the base,
 * and _percentRefersTo chooses which dimension is read. A shorthand precision level is stored with
 * each value and compared through createdByLowerPrecisionLevel.
 */
using System;
using ibex4.constants;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.logging;
using ibex4.utils.helpers;
using ibex4.color;
using ibex4.exceptions;
using ibex4.interfaces;
using ibex4.parser;
using System.Text;
namespace ibex4.properties {
	/// <summary>
	/// Base class for most properties. 
	/// </summary>
	internal abstract class Property {
		/// <summary>
		/// Returns the same shorthand precision level as createdByShorthandLevel().
		/// </summary>
		public int getPrecision() {
			return _createdByShorthandLevel;
		}

		public abstract string getName();
		/// <summary>
		/// Decides how _specified is read by every getter; for lengths the unit lives here and not
		/// in the text, so "2.5" tagged length_cm means 2.5cm.
		/// </summary>
		protected EPropertyType _type;
		public string _specified;
		/// <summary>
		/// The expression text saved before an evaluated result overwrites _specified, so
		/// parseIfRequired can put it back and evaluate it again.
		/// </summary>
		private string _originalSpecified;

		protected EPropertyType _originalType;
		/// <summary>
		/// Written only by getMps(container, contentSize) and read only by percentages referring to
		/// content; it keeps its last value across calls.
		/// </summary>
		private int _contentSize;
		protected ePercentRefersTo _percentRefersTo;
		public bool _readonly;
		/// <summary>
		/// Stays NOT_FROM_SHORTHAND unless setCreatedByShorthandLevel is called, which is what
		/// createdByShorthand() tests.
		/// </summary>
		protected int _createdByShorthandLevel = PrecisionLevels.NOT_FROM_SHORTHAND;

		/// <summary>
		/// The rendering context is not used; the property starts as a string with a null value.
		/// </summary>
		public Property(FRenderingContext rc) {
			_type = EPropertyType.strng;
		}

		public Property(EPropertyType type, string specified) {
			_type = type;
			_specified = specified;
		}

		public virtual void set(EPropertyType type, string specified) {
			/* if we have a existing expression type property which has not yet been set, */
			/* sometimes an expression is set with a valid value, due to resetting expressions within areas */
			/* therefore keep the type as expression, as we may be resetting the expression type with a computed type */
			/* which is incorrect */
			if (_type == EPropertyType.Expression) {
				// Snapshot the pending expression before it is replaced, so parseIfRequired sees
				// _originalType == Expression and re-evaluates the saved text instead of trusting
				// the new value.
				_originalType = EPropertyType.Expression;
				_originalSpecified = _specified;
			}

			_type = type;
			_specified = specified;
		}

		public void setReadOnly(bool b) {
			this._readonly = b;
		}

		// ---------------------------------------------------------------------------------
		public virtual bool getParseResultsShouldBeNumeric() {
			// When true, parseIfRequired tries to turn string results into lengths; StringProperty
			// returns false so its values stay text.
			return true;
		}

		// --------------------------------------------------------------------------------
		public virtual void postSetSortingOfMinOptMax(FRenderingContext rc, Property wasJustSet) {
		}

		virtual public int getId() {
			return 0;
		}

		// --------------------------------------------------------------------------------
		virtual public void initialise(FRenderingContext rc) {
		}
		// --------------------------------------------------------------------------------
		public ePercentRefersTo setRefersTo(ePercentRefersTo refe) {
			// Returns the previous setting so a caller can restore it after a temporary change.
			ePercentRefersTo ret = this._percentRefersTo;
			this._percentRefersTo = refe;
			return ret;
		}

		// --------------------------------------------------------------------------------
		virtual public Len getPercentageOf(ObjectWithAttributes container) {
			// Only subclasses that support percentages override this; the base always throws and
			// names the property and its value.
			throw new IbexException("property  '" + getName() + "' is set to '" + getSpecified() + "' but this property cannot be a percentage ");
		}

		// ---------------------------------------------------------------------------------
		// overwritten by compound properties
		// 
		virtual public Property get(int Id) {
			// Only compound properties hold sub-properties by id; on any other property this
			// access is an error.
			throw new BadPropertyAccessException(GetType());
		}
		// ---------------------------------------------------------------------------------
		virtual public bool getIsAuto(ObjectWithAttributes container) {
			// Compares the raw text and does not call parseIfRequired, so an expression is not
			// evaluated first.
			return "auto".Equals(this._specified);
		}
		/// @return Returns the isAScalingConstant.
		public bool getIsAScalingConstant() {
			
			// Needed because the checks below call Equals on _specified.
			if (_specified==null) return false;
			
			if  (_specified.Equals(ScalingConstants.SCALE_TO_FIT))  return true;
			if ( _specified.Equals(ScalingConstants.SCALE_DOWN_TO_FIT))  return true;
			if ( _specified.Equals(ScalingConstants.SCALE_UP_TO_FIT))  return true;
			return false;
		}

		public bool getIsInherit() {
			return "inherit".Equals(_specified);
		}

		public bool getIsNormal() {
			return "normal".Equals(_specified);
		}

		public bool getIsNone() {
			return "none".Equals(_specified);
		}

		protected String getSpecified() {
			return _specified;
		}

		public bool getSpecifiedEquals(String value) {
			// value.Equals(_specified) is false for a null _specified, so the check gives false
			// when either side is null.
			if (value==null) return false;
			return value.Equals(_specified);
		}

		// --------------------------------------------------------------------------------
		// this is used for logging
		// --------------------------------------------------------------------------------
		public String getSpecifiedWithUnits() {
			// Rebuilds the text with its unit from _type, e.g. "2.5" with length_cm gives "2.5cm"
			// and "50" with percentage gives "50%"; length_mps and the other types not listed with
			// a suffix get none.
			StringBuilder sb = new StringBuilder();
			if (_specified != null) {
				sb.Append(_specified);
			}
			switch (this._type) {
			case EPropertyType.length_cm:
				sb.Append("cm");
				break;
			case EPropertyType.length_em:
				sb.Append("em");
				break;
			case EPropertyType.length_in:
				sb.Append("in");
				break;
			case EPropertyType.length_mm:
				sb.Append("mm");
				break;
			case EPropertyType.length_pc:
				sb.Append("pc");
				break;
			case EPropertyType.length_pt:
				sb.Append("pt");
				break;
			case EPropertyType.length_px:
				sb.Append("px");
				break;
			case EPropertyType.percentage:
				sb.Append("%");
				break;
			case EPropertyType.integer: break;
			case EPropertyType.uri: break;
			case EPropertyType.strng: break;
			case EPropertyType.Expression: break;
			case EPropertyType.number: break;
			case EPropertyType.length_conditional: break;
			case EPropertyType.length_percentage_conditional: break;
			case EPropertyType.border_width_length_conditional: break;
			case EPropertyType.border_separation_compound: break;
			case EPropertyType.color: break;
			}
			return sb.ToString();
		}

		virtual protected bool propertyCanBeDependent() {
			return false;
		}

		virtual public void setSpecified(FRenderingContext rc, String s) {
		   // Changes the text only; _type is kept, so the new text is read with the old unit.
		   _specified = s;
		}

		public bool getIsReadOnly() {
			return _readonly;
		}

		public void setSpecifiedInBaseOnly(String s) {
			_specified = s;
		}

		public void setMps(int mps) {
			_type = EPropertyType.length_mps;
			// Stored as text with the same format provider that getMps later passes to
			// Convert.ToInt32, e.g. setMps(12000) gives "12000" and getMps returns 12000.
			_specified = System.Convert.ToString(mps, ByteHelper.NZFormat);
		}

		protected void warnBadCall(String func) {
		}

		public int getShort(ObjectWithAttributes container) {
			return getInteger(container);
		}

		/// <summary>
		/// After parsing, integer and number values are read as a double and cast, which truncates
		/// toward zero: "3.7" gives 3 and "-3.7" gives -3. Other types give 0.
		/// </summary>
		public int getInteger(ObjectWithAttributes container)
		{
			parseIfRequired(container);
			try
			{
				switch (_type)
				{
				case EPropertyType.integer:
					return (int)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
				case EPropertyType.number:
					return (int)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
				}
				warnBadCall("getInteger");
				return 0;
			}
			catch (Exception e)
			{
				// A value that cannot be converted is logged with the object's XML location, and 0
				// is returned instead of throwing.
				Logger.getLogger().severe("Could not convert property \"" + this.getName() + "\" value '" + this._specified + "' to a number, object location " + container.getXMLLocation());
				return 0;
			}
		}
		/// <summary>
		/// Unlike getInteger there is no try/catch here, so a value that cannot be converted throws
		/// to the caller.
		/// </summary>
		public double getDouble(ObjectWithAttributes container)
		{
			parseIfRequired(container);
			switch (_type)
			{
			case EPropertyType.integer:
				return Convert.ToDouble(this._specified, ByteHelper.NZFormat);
			case EPropertyType.number:
				return Convert.ToDouble(this._specified, ByteHelper.NZFormat);
			}
			warnBadCall("getDouble");
			return 0;
		}
		public int getMps(ObjectWithAttributes container, int contentSize) {
			// Stored in the field before delegating, because getMps(container) reads it only for
			// percentages that refer to content.
			this._contentSize = contentSize;
			return getMps(container);
		}

		/**
		 * This gets the actual parent of the object this property belongs to 
		 * e.g. for a property of a border the parent object which contains it is a VG1.
		 * Hence we need to jump back to the area that contains it, the main reference area or the whole page.
		 * 
		 * @param container
		 * @return
		 */
		protected ObjectWithAttributes getParentWhichCreatesAreas(ObjectWithAttributes container) {
			// if the object is already the page return it
			if (container is FLogicalPage) return container;

			// For percentages other than height and width the direct parent is the base; only
			// height and width go on to skip objects that create no areas.
			ObjectWithAttributes parentContainer = container.getParent();
			if(parentContainer==null) return null;
			switch (_percentRefersTo) {
				case ePercentRefersTo.height:
				case ePercentRefersTo.width:
					break;
				default:
					return parentContainer;
			}
			
			// Climbs past every consecutive AnObjectWhichDoesNotCreateAreas ancestor; the result
			// is null if the chain ends first.
			while(parentContainer!=null && parentContainer is AnObjectWhichDoesNotCreateAreas) {
				parentContainer = parentContainer.getParent();
			}
			return parentContainer;
		}

		/**
		 * Resolves expressions and inherited values of this property and, where the results should be numeric,
		 * converts string results into numbers.
		 * 
		 * @param container
		 */
		public void parseIfRequired(ObjectWithAttributes container) {
			// Identifier and format values are forced to string type, so they are never handed to
			// the expression parser.
			if(this is generated.IdProperty || 
			this is generated.RefIdProperty)
			{
				_type = EPropertyType.strng; 
			} 
			else if (this is generated.FormatProperty) {
				_type = EPropertyType.strng;
			}
			else if (_type == EPropertyType.Expression) {
				// First evaluation: save the expression text before parsing, because the parse can
				// change _type and _specified and the saved copy is needed to evaluate again
				// later.
				_originalType = EPropertyType.Expression;
				this._originalSpecified = this._specified;
				ParserFactory.make().parse(container, this, _specified);
			} else if (_originalType == EPropertyType.Expression) {
				// Later calls put the saved expression back and parse it again, so the result fits
				// the container passed this time and not the one used before.
				this._specified = this._originalSpecified;
				ParserFactory.make().parse(container, this, _specified);
			} 

			// inherited color contains a special value "inherited-property-value" which denotes that
			// we should execute the expression parser to retrieve the true inherited value.
			if (this is properties.bases.ColorInherit && _specified!=null && _specified.StartsWith("inherited-property-value")) {
				ParserFactory.make().parse(container, this, _specified);
			}

			/* some expressions return number as a string */
			if (getParseResultsShouldBeNumeric()) {
				// Expressions can return a number as text; this turns such a string into a typed
				// length when possible.
				makeNumberFromString();
			}
		}// ................................................................

		// ---------------------------------------------------------------
		protected void makeNumberFromString() {
			// Only string-typed values are converted; when setIfLength throws, the exception is
			// swallowed and the value stays a string.
			if (_type != EPropertyType.strng) return; // we dont want to convert an expression into a concrete value
			try {
				properties.bases.LengthPercentage.setIfLength(this, _specified);
			} catch (Exception nfe) {
			}
		}

		// ---------------------------------------------------------------
		public int getMps(ObjectWithAttributes container)
		{
			// Returns the length in millipoints, truncated to int. Empty text, "auto" and an
			// unresolved Expression give 0; any exception below is caught and gives 12000.
			ObjectWithAttributes percentageReferringObject = null;

			int percentageSizeValue = 0;
			try
			{
				parseIfRequired(container);

				if (StringHelper.empty(_specified))
				{
					// for example a left margin can be blank or empty
					return 0;
				}
				if ("auto".Equals(_specified))
				{
					return 0;
				}
				switch (_type)
				{
				case EPropertyType.Expression:
					return 0;
				case EPropertyType.length_cm:
					return (int)(Convert.ToDouble(_specified, ByteHelper.NZFormat) * ConverterUtil.CM_TO_MPS);
				case EPropertyType.length_in:
					return (int)(Convert.ToDouble(_specified, ByteHelper.NZFormat) * ConverterUtil.INCHES_TO_MPS);
				case EPropertyType.length_mm:
					return (int)(Convert.ToDouble(_specified, ByteHelper.NZFormat) * 2834.46704101563);
				case EPropertyType.length_pc:
					return (int)(Convert.ToDouble(_specified, ByteHelper.NZFormat) * ConverterUtil.PC_TO_MPS);
				case EPropertyType.length_pt:
					return (int)(Convert.ToDouble(_specified, ByteHelper.NZFormat) * ConverterUtil.PTS_TO_MPS);
				case EPropertyType.length_px:
					return (int)(Convert.ToDouble(_specified, ByteHelper.NZFormat) * ConverterUtil.PX_TO_MPS);
				case EPropertyType.length_mps:
					// Already in millipoints, so the text is read as an integer and no factor is
					// applied.
					return Convert.ToInt32(this._specified, ByteHelper.NZFormat);
				case EPropertyType.length_em:
					// Without a container no font size can be found; the em multiplier is not
					// applied and 12000 is returned.
					if (container == null)
					{
						Logger.getLogger().severe("Getting property '" + _specified + "' but container is null");
						return 12000;
					}
					percentageReferringObject = container;
					// A font-size given in em cannot use its own value as the base, so the base
					// comes from an ancestor that creates areas.
					if (this is generated.FontSizeProperty)
					{
						// we are constructing this property, so we can not use it to look up its size
						// therefore look back higher
						percentageReferringObject = getParentWhichCreatesAreas(container);
					}

					int size = 0;

					if ((percentageReferringObject == null) && (container != null))
					{
						container.getParent();
					}
					if (percentageReferringObject != null)
					{
						// Fetch the base object's font-size property, then climb from that object
						// to the ancestor that actually holds this same property instance, and
						// evaluate it there so relative sizes resolve where they were set.
						Property inheritedProperty = percentageReferringObject.get(Ids.FONT_SIZE);
							
						bool foundProperty = false;
						if (inheritedProperty != null) {
							// search backwards to find the object which has the property we inherit from
							for (ObjectWithAttributes check = percentageReferringObject; check != null; check = check.getParent()) {
								if (check.getHasThisInstanceOfAProperty(inheritedProperty)) {
									size = percentageReferringObject.get(Ids.FONT_SIZE).getMps(check);
									foundProperty=true;
									break;
								}
							}
						}
						
						// If no ancestor holds that instance, or the property is null, the base
						// object's font-size is evaluated against the base object itself.
						if(!foundProperty) {
							// we have not found a value so use the original (probably default) value
							size = percentageReferringObject.get(Ids.FONT_SIZE).getMps(percentageReferringObject);
						}
					}
					else
					{
						size = 12000;
					}
					// Example: base font size 12000 and text "1.5" give (int)(12000 * 1.5) =
					// 18000.
					size = (int)(size * Convert.ToDouble(this._specified,ByteHelper.NZFormat));
					return size;

				case EPropertyType.percentage:
					if (container != null) {
						// With a null container percentageSizeValue stays 0, so every percentage
						// works out to 0.
						percentageReferringObject = getParentWhichIsHigherThanWhereWeInheritedPropertyFrom(container);

						// deep nested child main reference areas get a larger percentage size than what their parent should have
						// therefore refer to the spanner for the max-height
						if (_percentRefersTo != ePercentRefersTo.line_height) {
							if (_percentRefersTo == ePercentRefersTo.height) {
								if (percentageReferringObject is regions.NormalFlowReferenceArea &&
									percentageReferringObject.getParent() is regions.FSpanReferenceArea &&
									percentageReferringObject.getParent().getParent() is regions.MainReferenceArea) {
									percentageReferringObject =
										percentageReferringObject.getParent().getParent();
								}
							}
						}


						if (percentageReferringObject != null) {
							switch (_percentRefersTo) {
								case ePercentRefersTo.width:
									percentageSizeValue = percentageReferringObject.content_ipd;
									// A table row with no content width falls back to its table
									// body's content width, then to the whole table's.
									if(percentageSizeValue==0) {
										if (percentageReferringObject is formattingobjects.tables.FOTableRow) {
											var rowBody = percentageReferringObject.getContainingTableBody();
											percentageSizeValue = rowBody.content_ipd;
											if(percentageSizeValue==0) {
												percentageSizeValue = rowBody.getContainingTable().content_ipd;
											}
										}
									}

									break;
								case ePercentRefersTo.height:
									percentageSizeValue = percentageReferringObject.allocation_block_progression_dimension;
									break;
								case ePercentRefersTo.line_height:
									percentageSizeValue = percentageReferringObject.get(Ids.LINE_HEIGHT).get(Ids.OPTIMUM).getMps(percentageReferringObject);
									break;
								case ePercentRefersTo.nonrotatable_width:
									// The page check looks at the container and not the base
									// object; other containers use the base object's content width
									// for both width and height.
									if (container is FLogicalPage) {
										percentageSizeValue = ((FLogicalPage)container).nonrotateablearea.width;
									}
									else {
										percentageSizeValue = percentageReferringObject.content_ipd;
									}
									break;
								case ePercentRefersTo.nonrotatable_height:
									if (container is FLogicalPage) {
										percentageSizeValue = ((FLogicalPage)container).nonrotateablearea.height;
									}
									else {
										percentageSizeValue = percentageReferringObject.content_ipd;
									}
									break;
								case ePercentRefersTo.font_size:
									percentageSizeValue = percentageReferringObject.get(Ids.FONT_SIZE).getMps(percentageReferringObject);
									break;
								case ePercentRefersTo.content:
									// Uses the size last passed to getMps(container, contentSize);
									// if that overload has never been called this is 0 and a
									// warning is logged.
									percentageSizeValue = _contentSize;
									 if(_contentSize==0)  {
									 	Logger.getLogger().warning("Use a content- dependent property with 0 content width");
									 }
									break;
								default:
									Logger.getLogger().severe("Unknown value of _percentRefersTo("+this._percentRefersTo+")");
									// An unhandled reference returns 100 directly, without
									// applying the percentage.
									return 100;
							}
						}
					}

					double result = 0;
					try {
						// Example: base 200000 with "50" gives 200000 * 50 / 100 = 100000, then
						// truncated to int.
						result = percentageSizeValue * Convert.ToDouble(this._specified, ByteHelper.NZFormat) / 100;
					} catch (Exception cne)  {
						Logger.getLogger().warning("Cannot caculate percentage for attribute '"+this.getName() + "' for value '" + this._specified , cne);
						return 100;
					}
					return (int)result;
		
				default:
					// A unitless "0" is an accepted length; any other type not listed also returns
					// 0.
					if (EPropertyType.number==this._type && "0".Equals(this._specified) ) {
						return 0;
					}
					warnBadCall("getMps");
					return 0;
				}
			} catch (Exception e)  {
				Logger.getLogger().warning("error converting value '" +this._specified+ "' of property '" + this.getName()+ "' to a double", e);
				return 12000;
			}
		}

		// --------------------------------------------------------------------------------
		public EPropertyType getType() {
			return this._type;
		}

		// ---------------------------------------------------------------------------------
		public float getPts(ObjectWithAttributes container)
		{
			// Returns points as a float. Empty text gives 12 here, where getMps gives 0, and any
			// exception also gives 12.
			float pointSize = 0;

			try
			{
				parseIfRequired(container);


				if (StringHelper.empty(_specified))
				{
					return 12f;
				}
				switch (_type)
				{
				case EPropertyType.length_mps:
					pointSize = (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
					// Millipoints to points, e.g. "12000" gives 12.
					pointSize = pointSize / 1000;
					break;
				case EPropertyType.length_pt:
					// already converted to points
					pointSize = (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
					break;
				case EPropertyType.length_pc:
					// twelve points to the pica
					pointSize = ConverterUtil.PC_TO_PT * (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
					break;
				case EPropertyType.length_cm:
					pointSize = ConverterUtil.CM_TO_PTS * (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
					break;
				case EPropertyType.length_mm:
					pointSize = ConverterUtil.MM_TO_PTS * (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
					break;
				case EPropertyType.length_in:
					pointSize = ConverterUtil.IN_TO_PTSf * (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
					break;
				case EPropertyType.length_px:
					// Pixels go through the millipoint factor and are then divided by 1000 into
					// points.
					pointSize = ConverterUtil.PX_TO_MPS * (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
					pointSize = pointSize / 1000;
					break;
				case EPropertyType.length_em:
		
					if (container == null) {
						Logger.getLogger().warning("internal error, getPts() container == null ");
						pointSize = 12f;
					} else {
						// For font-size the base is an ancestor whose font-size is a different
						// property instance; other properties use the container's own font size.
						// Example: base 10pt and "1.2" give 12pt.
						ObjectWithAttributes percentageReferringObject = (this is generated.FontSizeProperty) ? getParentWhichIsHigherThanWhereWeInheritedPropertyFrom(container) : container;
						if (percentageReferringObject == null) {
							pointSize = 12f;
						} else {
							float refSize = percentageReferringObject.get(Ids.FONT_SIZE).getPts(percentageReferringObject);
							pointSize = refSize * (float)Convert.ToDouble(this._specified, ByteHelper.NZFormat);
						}
					}
					break;
				case EPropertyType.percentage:
					// Percentages use the font size of an ancestor chosen by
					// getParentWhichIsHigherThanWhereWeInheritedPropertyFrom, not of the container
					// itself.
					container = getParentWhichIsHigherThanWhereWeInheritedPropertyFrom(container);
					if (container == null)
					{
						Logger.getLogger().severe("Getting property '" + _specified + "' but container is null");
						return 12f;
					}


					float size = 0;
					if (container == null)
					{
						size = 12f;
					}
					else
					{
						ObjectWithAttributes search = container;
						if (search == null)
						{
							size = 12f;
						}
						else
						{
							size = search.get(Ids.FONT_SIZE).getPts(search);
						}
					}
					float result = 12f;
					try
					{
						// Example: base 12pt and "150" give 12 * 150 / 100 = 18pt.
						result = (float)(size * Convert.ToDouble(this._specified, ByteHelper.NZFormat) / 100);
					}
					catch (Exception cne)
					{
						Logger.getLogger().warning("Cannot caculate percentage for attribute '" + this.getName() + "' for value '" + this._specified , cne);
						// A percentage that cannot be converted returns 100, not the 12 used
						// elsewhere in this method.
						return 100;
					}
					return result;
				default:
					warnBadCall("getPts");
					pointSize = 12f;
					break;
				}
			}
			catch (Exception e)
			{
				Logger.getLogger().warning("error converting value '" + this._specified + "' of property '" + this.getName() + "' to a pts", e);
				return 12f;
			}
			return pointSize;
		}

		private ObjectWithAttributes getParentWhichIsHigherThanWhereWeInheritedPropertyFrom(ObjectWithAttributes container) {
			// Start at the parent and keep climbing while the ancestor's font-size is this very
			// object, which it would be if inherited. The result is the first ancestor with a
			// different font-size property, or null.
			if (this is generated.FontSizeProperty)
			{
				// we are constructing this property, so we can not use it to look up its size therefore look back higher
				ObjectWithAttributes search = null;
				if(container!=null) {
					search = container.getParent();
					if (search != null)
					{
						Property inheritedProperty = search.get(Ids.FONT_SIZE);
						while (this == inheritedProperty && search != null)
						{
							search = search.getParent();

							if (search != null)
							{
								inheritedProperty = search.get(Ids.FONT_SIZE);
							}
					   }
					}
				
				}
				
				return search;

			}

			// All other properties use the area-creating parent chosen by _percentRefersTo.
			return getParentWhichCreatesAreas(container);
		}
		// ---------------------------------------------------------------------------------
		public void setPts(String s) {
			// Accepts only text longer than two characters ending in "pt": "12pt" stores "12" as
			// length_pt. "pt" alone or null is logged, and the property is left unchanged.
			if (s != null && s.Length > 2 && s.EndsWith("pt")) {
				this._type = EPropertyType.length_pt;
				this._specified = s.Substring(0, s.Length - "pt".Length);
			} else {
				Logger.getLogger().warning("Cannot set attribute '"+getName()+"' to a value which is not in points '" + s + "'") ;
			}
		}

		// ---------------------------------------------------------------------
		virtual public FOColour getColor(ObjectWithAttributes container)
		{
			warnBadCall("getColor");
			// The default colour for properties that are not colours is transparent.
			return ColorFactory.make(properties.bases.ColorInherit.TRANSPARENT);
		}

		// --------------------------------------------------------------------------------
		protected Len getPercentageOfFontSizeOfParent(ObjectWithAttributes container) {
			Len l = default(Len);
			l.units = eUnits.PT;
			l.value = 0;

			// The container must not be null. The parent's font-size is evaluated with the
			// container as context, giving points, or 0 when there is no parent.
			ObjectWithAttributes par = container.getParent();
			if (par != null) {
				l.value = par.get(Ids.FONT_SIZE).getPts(container);
			}
			return l;
		}
		// --------------------------------------------------------------------------------
		protected Len getPercentageOfFontSizeOfThis(ObjectWithAttributes container) {
			Len l = default(Len);
			l.units = eUnits.PT;
			l.value = 0;

			if (container != null) {
				// Returns the container's own font size in points, or 0 when the container is
				// null.
				l.value = container.get(Ids.FONT_SIZE).getPts(container);
			}
			return l;
		}

		// --------------------------------------------------------------------------------
		protected Len getPercentageOfHeightOfThis(ObjectWithAttributes container) {
			Len l = default(Len);
			l.units = eUnits.MPS;
			l.value = 0;

			if (container != null) {
				// Uses the allocated block-progression size in millipoints, or 0 when the
				// container is null.
				l.value = container.allocation_block_progression_dimension;
			}
			return l;
		}
		/// <summary>
		/// is used for width / height
		/// </summary>
		/// <param name="container"></param>
		/// <returns></returns>
		protected Len getPercentageOfHeightOfParent(ObjectWithAttributes container) {
			// The container must not be null; a missing parent gives 0 millipoints.
			ObjectWithAttributes par = container.getParent();
			Len l = default(Len);
			l.units = eUnits.MPS;
			l.value = 0;

			if (par != null) {
				l.value = par.allocation_block_progression_dimension;
			}
			return l;
		}
		// --------------------------------------------------------------------------------
		protected Len getPercentageOfWidthOfParent(ObjectWithAttributes container) {
			ObjectWithAttributes par = container.getParent();

			// Skips only one level of object that creates no areas, unlike the loop in
			// getParentWhichCreatesAreas.
			if (par is interfaces.AnObjectWhichDoesNotCreateAreas)
				par = par.getParent();

			Len l = default(Len);
			l.units = eUnits.MPS;
			l.value = 0;

			if (par != null) {
				l.value = par.allocation_ipd;
			}
			return l;
		}
		// --------------------------------------------------------------------------------
		protected Len getPercentageWidthOfContainingBlock(ObjectWithAttributes container) {

			ObjectWithAttributes ret = container.getParent();
			// Finds the nearest BlockLevelNode ancestor and returns its allocation width in
			// millipoints, or 0 if there is none.
			while (ret != null && !(ret is formattingobjects.BlockLevelNode)) {
				ret = ret.getParent();
			}

			Len l = default(Len);
			l.units = eUnits.MPS;
			l.value = 0;

			if (ret != null) {
				l.value = ret.allocation_ipd;
			}
			return l;
		}

		// --------------------------------------------------------------------------------
		protected Len getPercentageContentWidthOfContainingBlock(ObjectWithAttributes container) {

			ObjectWithAttributes ret = container.getParent();
			// Same search as above, but returns the content width, which is the width left after
			// the block's own spacing.
			while (ret != null && !(ret is formattingobjects.BlockLevelNode)) {
				ret = ret.getParent();
			}

			Len l = default(Len);
			l.units = eUnits.MPS;
			l.value = 0;

			if (ret != null) {
				l.value = ret.content_ipd;
			}
			return l;
		}

		// --------------------------------------------------------------------------------
		protected void warnBadAttribute(String value, String replacement) {
			Logger.getLogger().warning("cannot set attribute '"+getName()+"' to value '" + value + "', possibly attribute needs units, using value '" + replacement+ "'");
		}

		public void setFrom(Property rhs) {
			// Copies only text and type; the saved expression, percentage reference and shorthand
			// level stay as they were.
			this._specified = rhs._specified;
			this._type = rhs._type;
		}

		public void setCreatedByShorthandLevel(int creatorPrecisionLevel) {
			this._createdByShorthandLevel = creatorPrecisionLevel;
		}

		public int createdByShorthandLevel() {
			return this._createdByShorthandLevel;
		}

		public bool createdByLowerPrecisionLevel(int otherLevel) {
			// Strictly lower: equal levels give false.
			if (this._createdByShorthandLevel < otherLevel) {
				return true;
			}
			return false;
		}

		public bool createdByShorthand() {
			return this._createdByShorthandLevel != PrecisionLevels.NOT_FROM_SHORTHAND;

		}

		/*
		 * The main reason for this function is to enable special cases to read
		 * the raw expression
		 */
		public String getString(ObjectWithAttributes container) {
			// ignore non parseable properties, for example SRC is a relative url
			// and must not be read as a number

			if (this is interfaces.NotParseable)
				return this._specified;

			// These values are returned raw, before any parse, so they are never read as
			// expressions or numbers.
			if (this is generated.SrcProperty || this is generated.TitleProperty) {
				return this._specified;
			}
			if (this is generated.ExternalDestinationProperty) {
				return this._specified;
			}
			if (this is generated.ColumnWidthProperty && _specified != null && _specified.StartsWith("proportional-column-width")) {
				return this._specified;
			}

			try {

				// Text containing "(" is reclassified as an Expression so parseIfRequired sends it
				// to the parser; any exception during parsing returns "auto".
				if (this._type == EPropertyType.strng && this._specified != null && this._specified.IndexOf("(") > -1) {
					this._type = EPropertyType.Expression;
				}
				parseIfRequired(container);
				return _specified;
			} catch (Exception e) {
				return "auto";
			}
		}

	}// class
}//ns
