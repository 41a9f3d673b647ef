/*
 * Parses length-or-percentage values and offers static parsers that other property classes reuse.
 * Each setIf helper checks the text, stores a typed value through set and returns true, or returns
 * false so the caller can try the next parser. setSpecified chains them in this order: allowed
 * auto or none, expressions, lengths, percentages and inherit. After that, a bare number is
 * retried as points, and anything left ends in a warned zero.
 */
using System;
using ibex4.renderer;
using ibex4.logging;
using ibex4.exceptions;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class LengthPercentage : Property
    {
        /// <summary>
        /// Characters that mark a multiply, divide or parenthesised expression anywhere in the
        /// text.
        /// </summary>
        private static readonly char[] signifiers = { '*', '/','(',')' };
        /// <summary>
        /// Plus and minus count as operators only after the first character, so a leading sign
        /// stays part of a number.
        /// </summary>
        private static readonly char[] signifiers_plus_and_minus= { '+', '-'};
        public LengthPercentage(FRenderingContext rc) : base(rc)
        {
        }
        public LengthPercentage(FRenderingContext rc, ePercentRefersTo refers) : base(rc)
        {
             setRefersTo(refers);
        }
        /// <summary>
        /// Conditional length-percentages count as percentages, as well as plain ones.
        /// </summary>
        public bool isPercentage()
        {
            return _type == EPropertyType.percentage 
            || _type == EPropertyType.length_percentage_conditional;
        }
        /// <summary>
        /// Subclasses return true here, or in getAllowNone, to let that keyword through
        /// setSpecified as raw text.
        /// </summary>
        protected virtual bool getAllowAuto()
        {
            return false;
        }
        protected virtual bool getAllowNone()
        {
            return false;
        }
     
        /// <summary>
        /// Matches by unit suffix and stores the number without the unit, so 2.5cm gives length_cm
        /// with the value 2.5. The number part is not checked. Null or empty text is stored as the
        /// number 0 and still counts as a match.
        /// </summary>
        public static bool setIfLength(Property prop, string value)
        {
            if (value == null || value.Length == 0)
            {
                prop.set(EPropertyType.number, "0");
                return true;
            }
            // A bare 0 has no suffix, so it is stored as zero points here.
            if ("0".Equals(value))
            {
                prop.set(EPropertyType.length_pt, "0");
                return true;
            }
            if (value.EndsWith("cm"))
            {
                string value_without_units = value.Substring(0, value.Length - "cm".Length);
                prop.set(EPropertyType.length_cm, value_without_units);
                return true;
            }
            if (value.EndsWith("px"))
            {
                string value_without_units = value.Substring(0, value.Length - "px".Length);
                prop.set(EPropertyType.length_px, value_without_units);
                return true;
            }
            if (value.EndsWith("em"))
            {
                string value_without_units = value.Substring(0, value.Length- "em".Length);
                prop.set(EPropertyType.length_em, value_without_units);
                return true;
            }
             if (value.EndsWith("in"))
            {
                string value_without_units = value.Substring(0, value.Length - "in".Length);
                prop.set(EPropertyType.length_in, value_without_units);
                return true;
            }
             if (value.EndsWith("mm"))
            {
                string value_without_units = value.Substring(0, value.Length - "mm".Length);
                prop.set(EPropertyType.length_mm, value_without_units);
                return true;
            }
             if (value.EndsWith("pc"))
            {
                string value_without_units = value.Substring(0, value.Length - "pc".Length);
                prop.set(EPropertyType.length_pc, value_without_units);
                return true;
            }
             if (value.EndsWith("pt"))
            {
                string value_without_units = value.Substring(0, value.Length - "pt".Length);
                prop.set(EPropertyType.length_pt, value_without_units);
                return true;
            }
            // Percentages, keywords and unitless numbers other than 0 all return false.
            return false;
        }
        /// <summary>
        /// Strips a trailing percent sign, so 50% stores a percentage of 50. s must not be null.
        /// </summary>
        public static bool setIfPercentage(Property prop, string s)
        {
            if (s.EndsWith("%"))
            {
                string s_without_percent = s.Substring(0, s.Length - "%".Length);
                prop.set(EPropertyType.percentage, s_without_percent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// inherit is kept as string-typed text rather than as a length.
        /// </summary>
        public static bool setIfInherit(Property prop, string s)
        {
            if ("inherit".Equals(s))
            {
                prop.set(EPropertyType.strng, s);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A narrower length parser that covers only points, ems and picas. FontSize tries it
        /// before setIfLength.
        /// </summary>
        public static bool setIfPointsOrEmsOrPc(Property prop, string s)
        {
            if (s.EndsWith("pt"))
            {
                string s_wo_pt = s.Substring(0, s.Length - "pt".Length);
                prop.set(EPropertyType.length_pt, s_wo_pt);
                return true;
            }
            if (s.EndsWith("em"))
            {
                string s_wo_em = s.Substring(0, s.Length - "em".Length);
                prop.set(EPropertyType.length_em, s_wo_em);
                return true;
            }
            if (s.EndsWith("pc"))
            {
                string s_wo_pc = s.Substring(0, s.Length - "pc".Length);
                prop.set(EPropertyType.length_pc, s_wo_pc);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only the exact text 0 matches, not 0pt or 0.0.
        /// </summary>
        public static bool setIfZero(Property prop, string s)
        {
            if ("0".Equals(s))
            {
                prop.set(EPropertyType.length_pt, "0");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Detects arithmetic and stores the whole, unparsed text as an Expression.
        /// </summary>
        public static bool setIfExpression(Property prop, string s)
        {
			// Null and the literal 0pt are never treated as expressions.
			if (s == null || s == "0pt")
			{
				return false;
			}
			bool modulo_or_multiplydivide = false;
            // Any of the characters *, /, ( or ) anywhere in the text marks an expression, and so
            // does the word div.
            if(s.IndexOfAny(signifiers) > -1)
			{
				modulo_or_multiplydivide = true;
			}
			else if(s.IndexOf("div") > -1)
			{
				modulo_or_multiplydivide = true;
			}
			else if(s.Trim().IndexOfAny(signifiers_plus_and_minus) > 0)
			{
				 prop.set(EPropertyType.Expression, s);
				return true;
			}
			
			if(modulo_or_multiplydivide)
			{
				    prop.set(EPropertyType.Expression, s);
				return true;
			}
            return false;
        }
        /// <summary>
        /// Each parser is tried in turn, and the first match returns.
        /// </summary>
        public override void setSpecified(FRenderingContext rc, string user_value)
        {
            // auto and none are kept as raw text only when the subclass allows them. Otherwise
            // they fail every parser and end in the zero fallback.
            if (getAllowAuto() && user_value.Equals("auto"))
            {
                base.setSpecified(rc, user_value);
                return;
            }
            if(getAllowNone() && user_value.Equals("none"))
            {
                base.setSpecified(rc,user_value);
                return;
            }
			// Expressions must come before lengths, because 10pt+2pt ends in pt and would
			// otherwise be read as a length.
			if(setIfExpression(this, user_value))
			{
                return;
			}
            if (setIfLength(this, user_value))
            {
                return;
            }
            if (setIfPercentage(this, user_value))
            {
                return;
            }
            if (setIfInherit(this, user_value))
            {
                return;
            }
            if ("0".Equals(user_value))
            {
                setPts("0pt");
                return;
            }
            // A unitless number such as 12 or -1.5 is parsed again as 12pt or -1.5pt, with a
            // warning that names the substitution. Only a leading sign and a decimal point are
            // allowed, so 1e3, 1,000 and text with spaces all fail.
            double bare_number;
            if(double.TryParse(user_value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out bare_number)
                && setIfLength(this, user_value+"pt"))
            {
                warnBadAttribute(user_value, user_value + "pt");
                return;
            }
            else
            {
                // Anything else logs a warning and stores a zero length.
                warnBadAttribute(user_value, "0pt");
                set(EPropertyType.length_cm, "0");
            }
        }
    }
}
