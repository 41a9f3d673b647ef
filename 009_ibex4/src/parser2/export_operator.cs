/*
 * Evaluates the operators and functions of property-value expressions. A shift-reduce parser takes
 * operands from an OperandStack and pushes result Tokens back onto it. Binary operators pop the
 * right operand first (t1) and then the left (t2). They call ParserHelper.makeUnitsSame and give
 * the result t1's units. Property-based functions read values from the container supplied by the
 * parser and its ancestors, found through getParent. makeTokenFromProperty turns a property's
 * string value into a Token typed by the property's kind. The token classes without an evaluate
 * override carry only a type, a classification and a precedence.
 */
using System;
using ibex4.properties;
using ibex4.utils.helpers;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.constants;
using ibex4.logging;
using ibex4.layout;
using ibex4.logical;
using ibex4.formattingobjects.tables;

namespace ibex4.parser2
{
	/// <summary>
	/// Base of every token the parser reduces; a subclass that does not override evaluate throws
	/// when evaluated, so only tokens that compute something override it.
	/// </summary>
	internal abstract class Operator : Token
	{
        /// <summary>
        /// Tells the parser how to treat the token: infix, prefix, function_open, confix
        /// open/close, comma or end_of_input.
        /// </summary>
        public eOperatrClassifictn classification;

        /// <summary>
        /// Ranks used in this file are 0 for mod, 1 for eof and brackets, 4 for plus and minus, 11
        /// for times and div, 17 for comma, max, min, round, abs, floor and ceiling, and 21 for the
        /// layout and property-lookup functions.
        /// </summary>
        public int precedence;

		public Operator (eTokenType intype, eOperatrClassifictn classif, int aprecedence, string text) : base (intype, text){
			classification = classif;

			precedence = aprecedence;
        }

		/// <summary>
		/// Contract for overrides: check the stack holds enough operands, pop them, and push one
		/// result Token.
		/// </summary>
		public virtual void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			throw new Exception("no implementation for function " + this.GetType().Name);
        }

		/// <summary>
		/// Builds an operand from a property's value string, choosing units from the property's
		/// type; for example a length_cm property with "2.5cm" gives a NUMBER token in CM whose
		/// value is parsed from the text returned by UnitHelper.removeUnits.
		/// </summary>
		protected Token makeTokenFromProperty(ibex4.properties.Property prop, ibex4.logical.ObjectWithAttributes container, string newvalue)
		{
			Token t = null;

			// With no property there is no type to go by, so the text becomes a STRING token with
			// value 0.
			if (prop == null) {
				t = new Token(eTokenType.STRING, ibex4.constants.eUnits.STRING, newvalue, 0f);
            } else {
				float invalue = 0;
                string newvalue_without_units = "";

				// "auto" is treated as zero; rewriting it to "0pt" also makes the Length branch
				// below pick PT from the suffix.
				if (("auto").Equals(newvalue)) {
					invalue = 0;
					newvalue = "0pt";
				}

				// Parse failures are swallowed, leaving invalue at 0, so unparseable text becomes
				// a zero-valued token instead of an error.
				try {
					newvalue_without_units = UnitHelper.removeUnits(newvalue);
					// StringProperty values are never parsed as numbers and keep value 0.
					if (prop is StringProperty) {
						invalue = 0;
                    } else {
						invalue = Convert.ToSingle((object)newvalue_without_units, (System.IFormatProvider)ByteHelper.NZFormat);
                    }
                }catch(Exception exc) {
                }

				switch (prop.getType())
				{
					case ibex4.constants.EPropertyType.integer:
					case ibex4.constants.EPropertyType.number:
						// Integer and number properties are rounded with Math.Round, which rounds
						// midpoints to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.SCALAR, newvalue, (int) Math.Round(invalue, 0));
						break;

					case ibex4.constants.EPropertyType.length_cm:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.CM, newvalue, invalue);
						break;

					case ibex4.constants.EPropertyType.length_mm:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.MM, newvalue, invalue);
						break;


					case ibex4.constants.EPropertyType.length_mps:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.MPS, newvalue, invalue);
						break;

					case ibex4.constants.EPropertyType.length_in:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.IN, newvalue, invalue);
						break;


					case ibex4.constants.EPropertyType.length_pc:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PC, newvalue, invalue);
						break;
										
					case ibex4.constants.EPropertyType.length_px:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PX, newvalue, invalue);
						break;

					case ibex4.constants.EPropertyType.length_em:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.EM, newvalue, invalue);
						break;

					case ibex4.constants.EPropertyType.length_pt:
						t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PT, newvalue, invalue);
						break;

					default:
						// For Length and LengthPercentage properties the last two characters
						// choose the units and become chars; "12mm" gives MM with chars "mm",
						// while a value with no recognised suffix falls back to PT and keeps the
						// whole text.
						if (prop is ibex4.properties.bases.Length || prop is ibex4.properties.bases.LengthPercentage) {
							if(newvalue!=null)
							{
								// Strings shorter than two characters keep the whole text as
								// chars.
								string units = newvalue.Length >= 2 ? newvalue.Substring(newvalue.Length-2) : newvalue;
								if (newvalue.EndsWith("pt")) t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PT, units, invalue);
								else if (newvalue.EndsWith("cm")) t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.CM, units, invalue);
								else if (newvalue.EndsWith("mm")) t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.MM, units, invalue);
								else if (newvalue.EndsWith("in")) t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.IN, units, invalue);
								else if (newvalue.EndsWith("pc")) t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PC, units, invalue);
								else if (newvalue.EndsWith("px")) t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PX, units, invalue);
								else if (newvalue.EndsWith("em")) t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.EM, units, invalue);
								else t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PT, newvalue, invalue);
							}else t = new Token(eTokenType.NUMBER, ibex4.constants.eUnits.PT, newvalue, invalue);
						} else {
							// Any other property type becomes a STRING token, but it still carries
							// the number parsed above.
							t = new Token(eTokenType.STRING, ibex4.constants.eUnits.STRING, newvalue, invalue);
						}
						break;
				}
			}

			return t;
        }

	}

	#region infix operators

	/// <summary>
	/// Computes left div right. It pushes a NUMBER token with text "left/right" in the divisor's
	/// units.
	/// </summary>
	internal class Operator_Divide : Operator
	{
		public Operator_Divide() : base (eTokenType.DIVIDE, eOperatrClassifictn.infix, 11, "div"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if (operands.size() < 2) throw new Exception("not enough operands for divide");
			// t1 is the divisor because the right operand sits on top of the stack.
			Token t1 = operands.pop();
			Token t2 = operands.pop();
			ParserHelper.makeUnitsSame(t1, t2);

			Token t = null;

			// A zero divisor is logged and the dividend is pushed unchanged, so "10pt div 0"
			// yields 10, not an exception or infinity.
			if (t1.value == 0) {
				ibex4.logging.Logger.getLogger().info("ignoring divide by zero in expression");
				t = new Token (eTokenType.NUMBER, t1.units, t2.chars + "/" + t1.chars, t2.value);
            } else {
				t = new Token (eTokenType.NUMBER, t1.units, t2.chars + "/" + t1.chars, t2.value / t1.value);
            }

			// Scalars and mills aer integers
			eUnits u = t.units;
			// MPS and SCALAR results are rounded to whole numbers; "10 div 4" as scalars gives
			// 2.5, which Math.Round makes 2 (midpoint to even).
			if (u == eUnits.MPS || u == eUnits.SCALAR) {
				t.value = (float)Math.Round(t.value, 0);
            }

			operands.push(t);
		}

	}

	/// <summary>
	/// Multiplies the two top operands; the text records them as "left*right".
	/// </summary>
	internal class Operator_Times : Operator
	{
		public Operator_Times() : base(eTokenType.TIMES, eOperatrClassifictn.infix, 11, "*"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if (operands.size() < 2) throw new Exception("not enough operands for multiplcation");
			Token t1 = operands.pop();
			Token t2 = operands.pop();
			ParserHelper.makeUnitsSame(t1, t2);
			// The result keeps t1's units, so the value is only meaningful after makeUnitsSame has
			// aligned the two tokens.
			Token t = new Token(eTokenType.NUMBER, t1.units, t2.chars + "*" + t1.chars, t1.value * t2.value);
			operands.push(t);
		}

	}

	/// <summary>
	/// Adds the two top operands after unit alignment and pushes the sum in t1's units.
	/// </summary>
	internal class Operator_BinaryPlus : Operator
	{
		public Operator_BinaryPlus() : base(eTokenType.PLUS, eOperatrClassifictn.infix, 4, "+"){
		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if (operands.size() < 2) throw new Exception("not enough operands for addition");
			Token t1 = operands.pop();
			Token t2 = operands.pop();
			ParserHelper.makeUnitsSame(t1, t2);

			Token t = new Token(eTokenType.NUMBER, t1.units, t2.chars + "+" + t1.chars, t1.value + t2.value);
			operands.push(t);
		}
	}

	/// <summary>
	/// Subtracts the right operand from the left; the pop order matters here.
	/// </summary>
	internal class Operator_BinaryMinus : Operator
	{
		public Operator_BinaryMinus() : base(eTokenType.INFIX_MINUS, eOperatrClassifictn.infix, 4, "-"){
		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if (operands.size() < 2) throw new Exception("not enough operands for subtraction");
			Token t1 = operands.pop();
			Token t2 = operands.pop();
			ParserHelper.makeUnitsSame(t1, t2);
			// For "10 - 3" the stack holds 10 then 3, so t1 is 3 and t2 is 10, giving 7.
			Token t = new Token(eTokenType.NUMBER, t1.units, t2.chars + "-" + t1.chars, t2.value - t1.value);
			operands.push(t);
		}
	}

    /// <summary>
    /// Prefix minus that takes one operand. It shares precedence 4 with binary plus and minus.
    /// </summary>
    internal class Operator_UnaryMinus : Operator
    {
        public Operator_UnaryMinus() : base(eTokenType.UNARY_MINUS, eOperatrClassifictn.prefix, 4, "-"){

        }

        public override void evaluate(ShiftReduceParser parser, OperandStack operands)
        {
			if (operands.size() < 1) throw new Exception("not enough operands for negation");
			Token t1 = operands.pop();
			// Negates the popped token in place and pushes that same object back; its chars and
			// units are left as they were.
			t1.value = -t1.value;
			operands.push(t1);
        }
    }
	#endregion





	#region functions that take two operands 


	/// <summary>
	/// Two-operand maximum, registered as a function_open token. Min uses an infix classification
	/// and its own token type.
	/// </summary>
	internal class Function_Max : Operator
	{
		public Function_Max() : base(eTokenType.FN, eOperatrClassifictn.function_open, 17, "max"){

		}
	
		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if(operands.size()<2) throw new Exception("not enough operands for max() function");
			Token t1 = operands.pop();
			Token t2 = operands.pop();
			ParserHelper.makeUnitsSame(t1, t2);
			// The text is rebuilt as "max(left,right)" with the left operand first, and the value
			// is the larger of the two in t1's units.
			Token t = new Token(eTokenType.NUMBER, t1.units, "max(" + t2.chars + "," + t1.chars + ")", (float)Math.Max(t1.value, t2.value));
			operands.push(t);
		}

	}

	internal class Function_Min : Operator
	{
		public Function_Min() : base(eTokenType.FN_MIN, eOperatrClassifictn.infix, 17, "min"){

		}



		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if(operands.size()<2) throw new Exception("not enough operands for min() function");
			Token t1 = operands.pop();
			Token t2 = operands.pop();
			ParserHelper.makeUnitsSame(t1, t2);
			// Same shape as max: text "min(left,right)", value the smaller of the two, in t1's
			// units.
			Token t = new Token(eTokenType.NUMBER, t1.units, "min(" + t2.chars + "," + t1.chars + ")", (float)Math.Min(t1.value, t2.value));
			operands.push(t);
		}

	}

	#endregion






	#region functions that take on operand

	/// <summary>
	/// Rounds one operand to a whole number and keeps its units. The result token has null chars.
	/// </summary>
	internal class Function_Round : Operator
	{
		public Function_Round() : base(eTokenType.FN_ROUND, eOperatrClassifictn.prefix, 17, "round"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if(operands.size()<1) throw new Exception("not enough operands for round()");
			Token t1 = operands.pop();
			// The tiny addition pushes exact halves past the midpoint so Math.Round, which rounds
			// midpoints to even, rounds them up: 2.5 becomes 2.500000001 and then 3 instead of 2.
			Token t = new Token(eTokenType.NUMBER, t1.units, null, (float)Math.Round(t1.value + 0.000000001));
			operands.push(t);
		}

	}

	internal class Function_Abs : Operator
	{
		public Function_Abs() : base(eTokenType.FN, eOperatrClassifictn.prefix, 17, "abs"){

		}
	
		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if(operands.size()<1) throw new Exception("not enough operands for abs()");
			Token t = operands.pop();
			// Takes the absolute value in place on the popped token and pushes the same object
			// back.
			t.value = Math.Abs(t.value);
			operands.push(t);
		}

	}

	/// <summary>
	/// Computes the start offset of a list item body in MPS. The sum is the list block's indent
	/// start, plus the start intrusion reduced by the list's start_encroachment (floored at 0),
	/// plus provisional-distance-between-starts.
	/// </summary>
	internal class Function_BodyStart : Operator
	{
		public Function_BodyStart() : base(eTokenType.FN_BODY_START, eOperatrClassifictn.prefix, 21, "body-start"){

		}
	
		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			ObjectWithAttributes fo = parser.getContainer();
			ObjectWithAttributes parentList = fo.getContainingListBlock(parser.getPropertyBeingParsed());

			int indentStart = 0;

			int separation = 0;
			// When no containing list block is found for the property being parsed, a footnote
			// container falls back to its closest ancestor list block.
			if(parentList==null)
			{
				if( fo is FOFootnote)
				{
					FOFootnote myFootnote = (FOFootnote)fo;
					parentList = myFootnote.getClosestAncestorListBlock();
                }
            }

			// Without any list block, separation and indentStart stay 0 and the result is just the
			// intrusion.
			if (parentList!=null)
			{
				separation = parentList.get(Ids.PROVISIONAL_DISTANCE_BETWEEN_STARTS).getMps(parentList);
				indentStart = parentList.GetIndentStart();
            }

			int maxIntrusion = LayoutManager.getMaxStartIntrusion (fo.getRC(), null, fo);

			// Example: indent 10000, intrusion 3000, encroachment 1000 and separation 24000 give
			// 10000 + 2000 + 24000 = 36000.
			if (parentList != null) maxIntrusion = Math.Max(0, maxIntrusion - parentList.start_encroachment);
            int pos = indentStart + maxIntrusion + separation;
			Token t = new Token (eTokenType.NUMBER, eUnits.MPS, "", pos);
			operands.push(t);
		}

	}



	/// <summary>
	/// Computes the end of a list item label in MPS from the width of the nearest reference area.
	/// Label-end is that width minus the distance between starts, the indent and the intrusion,
	/// plus the label separation.
	/// </summary>
	internal class Function_LabelEnd : Operator
	{
		public Function_LabelEnd() : base(eTokenType.FN_LABEL_END, eOperatrClassifictn.prefix, 21, "label-end"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			ObjectWithAttributes fo = parser.getContainer();

			// get the closest containing FOListBlock
			// get the next containing reference-area or if "no reference area block" ancestor, then take the one before that
			ObjectWithAttributes parentList = fo;

			ObjectWithAttributes refarea = fo;
			// The walk stops at the first AReferenceArea or at the root, whichever comes first.
			while(refarea!=null && !(refarea is ibex4.interfaces.AReferenceArea) && refarea.getParent()!=null)
			{
				refarea = refarea.getParent();
				if(parentList is FOListBlock == false && refarea is FOListBlock)
				{
					parentList = refarea;
				}
			}

			Property property = parentList.get(Ids.PROVISIONAL_DISTANCE_BETWEEN_STARTS);
			int indentStart = parentList.GetIndentStart();

			Property property2 = parentList.get(Ids.PROVISIONAL_LABEL_SEPARATION);

			int maxIntrusion = LayoutManager.getMaxStartIntrusion (fo.getRC(), null, fo);

			if (parentList != null) maxIntrusion = Math.Max(0, maxIntrusion - parentList.start_encroachment);

			// If the root was reached without finding a reference area, this is only logged and
			// the root's content_ipd is used.
			if (!(refarea is ibex4.interfaces.AReferenceArea)) ibex4.logging.Logger.getLogger().severe("refarea is not a reference area");

			int iPDOfReferenceAreaWithoutIndents = refarea.content_ipd;

			// A width of zero or less is replaced by 300000 MPS so the subtraction still yields a
			// usable position.
			if(iPDOfReferenceAreaWithoutIndents<=0)
			{
				ibex4.logging.Logger.getLogger().severe("width of reference area is <= 0");
				iPDOfReferenceAreaWithoutIndents = 300000;
			}

			int separation = property.getMps(parentList);
			int space_start = property2.getMps(parentList);
			// Example: width 400000, distance 72000, indent 0, intrusion 0 and label separation
			// 12000 give 400000 - 72000 + 12000 = 340000.
			int pos = iPDOfReferenceAreaWithoutIndents - separation - indentStart - maxIntrusion + space_start;
			Token t = new Token (eTokenType.NUMBER, eUnits.MPS, "", pos);
			operands.push(t);
		}

	}

	/// <summary>
	/// Pushes SCALAR 1 when the logical page number is even and 0 otherwise. A missing container or
	/// rendering context also gives 0.
	/// </summary>
	internal class Function_FolioEven : Operator
	{
		public Function_FolioEven() : base(eTokenType.FN_FOLIO_EVEN, eOperatrClassifictn.prefix, 21, "folio-even"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			bool evenPage = false;
			ObjectWithAttributes fo = parser.getContainer();
			if(fo!=null)
			{
				FRenderingContext rc = fo.getRC();
				if (rc != null && rc.getPageNumberLogical()%2==0)
				{
					evenPage = true;
				}
			}
			int val = 0;
			if(evenPage) val = 1;

			Token t = new Token (eTokenType.NUMBER, eUnits.SCALAR, "folio-even(" + this.value.ToString() + ")", val);
			operands.push(t);
		}

	}

	/// <summary>
	/// Inverse of folio-even: SCALAR 1 on odd pages and 0 on even ones. It also gives 1 when the
	/// container or rendering context is missing.
	/// </summary>
	internal class Function_FolioOdd : Operator
	{
		public Function_FolioOdd() : base(eTokenType.FN_FOLIO_ODD, eOperatrClassifictn.prefix, 21, "folio-odd"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			bool evenPage = false;
			ObjectWithAttributes fo = parser.getContainer();
			if(fo!=null)
			{
				FRenderingContext rc = fo.getRC();
				if (rc != null && rc.getPageNumberLogical()%2==0)
				{
					evenPage = true;
				}
			}
			int val = 1;
			if(evenPage) val = 0;

			Token t = new Token (eTokenType.NUMBER, eUnits.SCALAR, "folio-odd(" + val.ToString() + ")", val);
			operands.push(t);
		}

	}



	#endregion


	#region functions that work off a property name



	/// <summary>
	/// Shared lookup for from-parent and from-nearest-specified-value, which differ only in the
	/// flag passed to evaluateSpecifiedId.
	/// </summary>
	internal abstract class TokenWithIdEvaluation : Operator
	{
		public TokenWithIdEvaluation(eTokenType intype, eOperatrClassifictn classif, int aprecedence, string text) : base (intype, classif, aprecedence, text){

		}

		/// <summary>
		/// Walks up from the container's parent to pick an ancestor, then pushes that ancestor's
		/// specified value for property id. Nothing is pushed when the container or the chosen
		/// ancestor is missing.
		/// </summary>
		protected void evaluateSpecifiedId(ShiftReduceParser parser, OperandStack operands, int id, bool use_parent_where_attribute_exists)
		{
			ObjectWithAttributes fo = parser.getContainer();

			if(fo==null) return;

			// find the closest fo that that has a specified value with this id - this may be an ancestor

			ObjectWithAttributes actualFoWithProperty = fo.getParent();

			// With the flag false the walk stops at the first ancestor that lacks its own instance
			// of the property being parsed; ancestors that have one are passed over.
			if(!use_parent_where_attribute_exists)
			{
				while (actualFoWithProperty!=null) 
				{
					if(!actualFoWithProperty.getHasThisInstanceOfAProperty(parser.getPropertyBeingParsed()))
					{
						break;
					}
					actualFoWithProperty = actualFoWithProperty.getParent();
				}
			} else {
				// With the flag true, ancestors holding an instance of the property being parsed
				// are skipped. The walk stops at the first one whose id is set directly rather
				// than inherited.
				while (actualFoWithProperty!=null) {
					if(actualFoWithProperty.getHasThisInstanceOfAProperty(parser.getPropertyBeingParsed()))
					{
						actualFoWithProperty = actualFoWithProperty.getParent();
						continue;
					}

					if (actualFoWithProperty.GetHasPropertyNotInherited(id))
						break;
					else
						actualFoWithProperty = actualFoWithProperty.getParent();
				}
			}

			// Reaching the root leaves the stack without a result for this function.
			if(actualFoWithProperty==null) return;

			// evaluate the value of the specified attribute on that formatting object us a units token

			Property propToEvaluate = actualFoWithProperty.get(id);

			// it must be parsed into a unit before it can be returned
			propToEvaluate.parseIfRequired (actualFoWithProperty);
			
			Property propBeingParsed = parser.getPropertyBeingParsed();
			
			string val = propToEvaluate.getSpecifiedWithUnits();
			// The specified text, such as "12pt", is turned into a typed operand by
			// makeTokenFromProperty.
			Token operand = makeTokenFromProperty(propToEvaluate, fo, val);
			operands.push(operand);
		}

	}


	/// <summary>
	/// from-parent() with no argument looks up the property currently being parsed; with no such
	/// property it pushes nothing.
	/// </summary>
	internal class Function_FromParent_NoArgs : TokenWithIdEvaluation
	{
		public Function_FromParent_NoArgs() : base(eTokenType.FN_FROM_PARENT, eOperatrClassifictn.infix, 21, "from-parent"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			Property propBeingParsed = parser.getPropertyBeingParsed();
			if(propBeingParsed==null) return;
			int id = propBeingParsed.getId();
			this.evaluateSpecifiedId(parser, operands, id, false);
		}

	}






	/// <summary>
	/// from-parent(name) takes the property name from the popped operand's text and resolves it
	/// through the rendering context's factory.
	/// </summary>
	internal class Function_FromParent_OneArg : TokenWithIdEvaluation
	{
		public Function_FromParent_OneArg() : base(eTokenType.FN_FROM_PARENT, eOperatrClassifictn.infix, 21, "from-parent"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			string s = operands.pop().chars;

			ObjectWithAttributes fo = parser.getContainer();

			if(!StringHelper.empty(s) && fo!=null)
			{
				FRenderingContext rc = fo.getRC();
				if(rc!=null)
				{
					NewFactory factory = rc.getFactory();
					// An empty name, a missing context or factory, or an unknown name leaves the
					// stack without a result, and the popped argument is not restored.
					if(factory != null && factory.nameToId.ContainsKey(s)){
						int id = factory.nameToId[s];
						this.evaluateSpecifiedId(parser, operands, id, false);
					}
				}
			}

		}

	}


	#endregion







	#region structural tokens


	/// <summary>
	/// Marks end of input; it carries only its classification and the lowest precedence rank in use
	/// apart from mod.
	/// </summary>
	internal class EofToken : Operator
	{
		public EofToken() : base(eTokenType.EOF, eOperatrClassifictn.end_of_input, 1, "eof"){

		}

	}

	/// <summary>
	/// Opening bracket of a grouped expression, classified as confix_open.
	/// </summary>
	internal class OpenBracketToken : Operator
	{
		public OpenBracketToken() : base(eTokenType.OPEN_BRACKET, eOperatrClassifictn.confix_open, 1, "("){

		}

	}

	/// <summary>
	/// Closes either a bracketed group or a function's argument list.
	/// </summary>
	internal class CloseBracketToken : Operator
	{
		public CloseBracketToken() : base(eTokenType.CLOSE_BRACKET, eOperatrClassifictn.confix_or_function_close, 1, ")"){

		}

	}


	/// <summary>
	/// Separates function arguments; its rank of 17 matches the two-argument functions.
	/// </summary>
	internal class CommaToken : Operator
	{
		public CommaToken() : base(eTokenType.COMMA, eOperatrClassifictn.comma, 17, ","){

		}

	}
	#endregion







	#region other operators

	/// <summary>
	/// Registered with precedence 0. It has no evaluate override, so evaluating it reaches the base
	/// method and throws.
	/// </summary>
	internal class Operator_Mod : Operator
	{
		public Operator_Mod() : base(eTokenType.MOD, eOperatrClassifictn.infix, 0, "mod"){

		}
	
	}

	internal class Operator_UnaryPlus : Operator
	{
		public Operator_UnaryPlus() : base(eTokenType.PLUS, eOperatrClassifictn.prefix, 4, "+"){

		}

		/// <summary>
		/// Checks that an operand exists and pushes it back unchanged, so "+x" evaluates to x.
		/// </summary>
		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if(operands.size()<1) throw new Exception("not enough operands for addition");
			Token t = operands.pop();
			operands.push(t);
		}

	}

	internal class Function_Floor : Operator
	{
		public Function_Floor() : base(eTokenType.FN, eOperatrClassifictn.prefix, 17, "floor"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if(operands.size()<1) throw new Exception("not enough operands for floor()");
			Token t = operands.pop();
			operands.push(t);
		}

	}

	internal class Function_Ceiling : Operator
	{
		public Function_Ceiling() : base(eTokenType.FN, eOperatrClassifictn.prefix, 17, "ceiling"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			if(operands.size()<1) throw new Exception("not enough operands for ceiling()");
			Token t = operands.pop();
			operands.push(t);
		}

	}


	#endregion

	/// <summary>
	/// inherited-property-value() with no argument uses the name of the property being parsed.
	/// Every failure path pushes a fallback of 12 MPS instead of throwing.
	/// </summary>
	internal class Function_InheritedPropertyValue_NoArgs : Operator
	{
		public Function_InheritedPropertyValue_NoArgs() : base(eTokenType.FN, eOperatrClassifictn.prefix, 21, "inherited-property-value"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			Property propBeingParsed = parser.getPropertyBeingParsed();

			// The input to the inherited-property-value function is the name of a legal parent property.
			Token t = new Token(eTokenType.STRING, eUnits.STRING, propBeingParsed != null ? propBeingParsed.getName() : null, 0);	// token naming the property being parsed

			Token returned = null;



			if(t.chars==null)
			{
				Logger.getLogger ().warning ("cannot parse inherited property name '" + t.chars + "' - parent property name is null");
				returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
			} else {
				// One quote character is stripped from each end, so "'font-size'" becomes
				// font-size.
				if (t.chars.StartsWith ("'") || t.chars.StartsWith ("\"")) {
					t.chars  = t.chars.Substring (1, t.chars.Length - 1);
				}
				if (t.chars.EndsWith ("'") || t.chars.EndsWith ("\"")) {
					t.chars  = t.chars.Substring (0, t.chars.Length- 1);
				}
				int id = IntHelper.shortFromObject(Ids.nameToId[t.chars]);
				// An id of 0 from the name table is treated as an unknown property name.
				if(id == 0)
				{
					Logger.getLogger ().warning ("cannot parse inherited property name '" + t.value + "'");
					returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
                } else {
				

					// What object are we operating in?
					ObjectWithAttributes fo = parser.getContainer();
					if(fo==null)
					{
						Logger.getLogger().warning("cannot parse inherited property name '" + t.chars + "' - container is null");
						returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
                    } else {
					
                        ObjectWithAttributes parent = fo;

					// Find the containing parent  with a specified property of the type referenced by the token
					// (P1) that is the container of the property with the inherited-property-value function.
					while (parent != null) {
						if(parent is FFOLine){
                            parent = parent.getParent();
                            continue;
                        }

						if (parent.GetHasPropertyNotInherited(id))
							break;
						else
							parent = parent.getParent();
					}

						// When no such object is found, the container's parent is used. Otherwise
						// the value comes from the parent of the object that specifies it.
						ObjectWithAttributes parentsParent = fo.getParent();
					if(parent != null) {
						parentsParent = parent.getParent();
					}
                                       
					 if(parentsParent==null)
					{
						Logger.getLogger().warning("cannot parse inherited property name '" + t.chars + "' - parent is null");
						returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
                    } else {
					
						// The value is read as MPS from that parent; for a block that sets the
						// property itself, this yields its parent's value.
						float f = parentsParent.get (id).getMps(parentsParent);
						returned = new Token (eTokenType.NUMBER, eUnits.MPS, "", f);
					}
                  }
               }
			}
            // Marking the result as an operand lets the parser handle it as a value rather than as
            // an operator.
            returned.is_operand = true;
			operands.push (returned);
		}

	}

	/// <summary>
	/// inherited-property-value(name) resolves the popped name like the no-argument form. It
	/// differs in how it handles color properties.
	/// </summary>
	internal class Function_InheritedPropertyValue_OneArg : Operator
	{
		public Function_InheritedPropertyValue_OneArg() : base(eTokenType.FN, eOperatrClassifictn.prefix, 21, "inherited-property-value"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			// The argument must already be on the stack; with none, evaluation throws.
			if(operands.size()<1) throw new Exception("not enough operands for inherited-property-value(NCName)");

			// The input to the inherited-property-value function is the name of a legal parent property.
			Token t = operands.pop();	// get the token specifying the parent property name

			Token returned = null;



			if(t.chars==null)
			{
				Logger.getLogger ().warning ("cannot parse inherited property name '" + t.chars + "' - parent property name is null");
				returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
			} else {
				if (t.chars.StartsWith ("'") || t.chars.StartsWith ("\"")) {
					t.chars  = t.chars.Substring (1, t.chars.Length - 1);
				}
				if (t.chars.EndsWith ("'") || t.chars.EndsWith ("\"")) {
					t.chars  = t.chars.Substring (0, t.chars.Length- 1);
				}
				int id = IntHelper.shortFromObject(Ids.nameToId[t.chars]);
				if(id == 0)
				{
					Logger.getLogger ().warning ("cannot parse inherited property name '" + t.value + "'");
					returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
                } else {
				

					// What object are we operating in?
					ObjectWithAttributes fo = parser.getContainer();
					if(fo==null)
					{
						Logger.getLogger().warning("cannot parse inherited property name '" + t.chars + "' - container is null");
						returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
                    } else {
					
                        ObjectWithAttributes parent = fo;

					// Find the containing parent  with a specified property of the type referenced by the token
					// (P1) that is the container of the property with the inherited-property-value function.
					while (parent != null) {
						if(parent is FFOLine){
                            parent = parent.getParent();
                            continue;
                        }

						if (parent.GetHasPropertyNotInherited(id))
							break;
						else
							parent = parent.getParent();
					}

						ObjectWithAttributes parentsParent = fo.getParent();
					if(parent != null) {
						parentsParent = parent.getParent();
					}
                                       
					 // With no parent to read from, a ColorInherit property being parsed falls
					 // back to the colour "black"; other properties get 12 MPS.
					 if(parentsParent==null)
					{
						Logger.getLogger().warning("cannot parse inherited property name '" + t.chars + "' - parent is null");
						Property propBeingParsed = parser.getPropertyBeingParsed();
						if(propBeingParsed!=null && propBeingParsed is ibex4.properties.bases.ColorInherit)
						{
							returned = new Token(eTokenType.STRING, eUnits.COLOR, "black");
						} else {
							returned = new Token(eTokenType.NUMBER, eUnits.MPS, "", 12);
                        }
                    } else {
                        Property parentsParentsProp = parentsParent.get(id);
						// A ColorInherit property on the parent is returned as its specified
						// colour text; any other property is converted to MPS.
						if(parentsParentsProp is ibex4.properties.bases.ColorInherit)
						{
							string s = parentsParentsProp.getSpecifiedWithUnits();
							returned = new Token(eTokenType.STRING, eUnits.COLOR, s);
						} else {
							float f =  parentsParentsProp.getMps(parentsParent);
                            
                            returned = new Token (eTokenType.NUMBER, eUnits.MPS, "", f);
                        }
					}
                  }
               }
			}
            returned.is_operand = true;
			operands.push (returned);
		}

	}

	/// <summary>
	/// from-nearest-specified-value(name) resolves the popped name through the factory and searches
	/// for an ancestor that specifies it directly.
	/// </summary>
	internal class Function_FromNearestSpecifiedValue_OneArg : TokenWithIdEvaluation
	{
		public Function_FromNearestSpecifiedValue_OneArg() : base(eTokenType.FN, eOperatrClassifictn.infix, 21, "from-nearest-specified-value"){

		}
	
		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			string s = operands.pop().chars;

			ObjectWithAttributes fo = parser.getContainer();

			if(!StringHelper.empty(s) && fo!=null)
			{
				FRenderingContext rc = fo.getRC();
				if(rc!=null)
				{
					NewFactory factory = rc.getFactory();
					// Unknown names or a missing context leave the stack without a result.
					if(factory != null && factory.nameToId.ContainsKey(s)){
						int id = factory.nameToId[s];
						this.evaluateSpecifiedId(parser, operands, id, true);
					}
				}
			}
		}

	}

	/// <summary>
	/// The no-argument form searches for the property being parsed and pushes nothing when there is
	/// none.
	/// </summary>
	internal class Function_FromNearestSpecifiedValue_NoArgs : TokenWithIdEvaluation
	{
		public Function_FromNearestSpecifiedValue_NoArgs() : base(eTokenType.FN, eOperatrClassifictn.infix, 21, "from-nearest-specified-value"){

		}

		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{
			Property propBeingParsed = parser.getPropertyBeingParsed();
			if(propBeingParsed==null) return;
			int id = propBeingParsed.getId();
			this.evaluateSpecifiedId(parser, operands, id, true);
		}

	}


	/// <summary>
	/// from-table-column() reads the property being parsed from the table column that matches the
	/// containing cell. It pushes STRING "auto" whenever any step of the lookup fails.
	/// </summary>
	internal class Function_FromTableColumn_NoArgs : Operator
	{
		public Function_FromTableColumn_NoArgs() : base(eTokenType.FN, eOperatrClassifictn.prefix, 21, "from-table-column"){
			
		}
		
		public override void evaluate(ShiftReduceParser parser, OperandStack operands)
		{

			string propname = null;
			Property propBeingParsed = parser.getPropertyBeingParsed();
			if(propBeingParsed!=null) propname = propBeingParsed.getName();
			// The "auto" token is the default pushed on every failure path below.
			Token t1 = new Token(eTokenType.STRING, eUnits.STRING, "auto", 0);
			int id = IntHelper.shortFromObject(Ids.nameToId[propname]);
			if(id == 0)
			{
				Logger.getLogger().warning("cannot parse from-table-column  '" + propname + "'");

            } else {

				// What object are we operating in?
				ObjectWithAttributes fo = parser.getContainer();
				if(fo==null)
				{
					Logger.getLogger().warning("cannot parse from-table-column  '" + propname + "' - container is null");

				} else {
					FOTableCell cell = fo.getContainingCell();
					if(cell==null)
					{
						Logger.getLogger().warning("cannot parse from-table-column  '" + propname + "' - cannot find containing cell");
					} else {
						// The cell's lowest and highest zero-based column numbers give the range
						// its span covers.
						int lowestZero = cell.getColumnNumberLowestZeroBased();
						int highesrZero = cell.getColumnNumberHighestZeroBased();
						FOTable table = cell.getContainingTable();
						if(table==null)
						{
							Logger.getLogger().warning("cannot parse from-table-column  '" + propname + "' - cannot find containing table");	
						}else{
							ExtendedList<object> columnsObjList = table.getColumns();
							if(columnsObjList==null || columnsObjList.empty())
							{
								Logger.getLogger().warning("cannot parse from-table-column  '" + propname + "' - containing table has no columns");	
							} else {
								FOTableColumn candidate = null;
								// The first column in list order whose number falls within the
								// span wins; a cell spanning columns 1 to 2 in a table with
								// columns 0, 1 and 2 takes column 1.
								foreach (FOTableColumn col in columnsObjList)
								{
									int correctColNumber = col.getCorrectColumnNumberZeroBased();
									if(correctColNumber >=lowestZero && correctColNumber <= highesrZero)
									{
										candidate = col;
										break;
									}
								}
								if(candidate==null)
								{
									Logger.getLogger().warning("cannot parse from-table-column  '" + propname + "' - cell is column# " + lowestZero + "-" + highesrZero + " cannot find matching column");	
								}else
								{
									// value of the attribute to be evaluated
									// type is length or string I think
									Property wantedProp = candidate.get(id);
									// The column's value string is converted by
									// makeTokenFromProperty, so a length gets its units and other
									// types become STRING tokens.
									t1 = makeTokenFromProperty(wantedProp, fo, wantedProp.getString(fo));
								}
							}

						}
					}

				}
			}
			
			// Marked as an operand whether the lookup succeeded or fell back to "auto".
			t1.is_operand = true;
			operands.push(t1);
		}
		
	}
}
