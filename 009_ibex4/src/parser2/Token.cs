/*
 * Represents one lexeme of a property expression and turns lexeme text into tokens. make tests the
 * text in a fixed order: unit suffixes, percentages resolved through the parser's property and
 * container, bare numbers, ems scaled by a font size, operators, brackets and commas, function
 * names, then known ids and quoted words, with anything else returned as UNKNOWN. For functions
 * with both a no-argument and a one-argument form it peeks ahead through the parser's offset and
 * restores it. convertUnitsTo rescales a numeric token between length units by way of centimetres
 * or points.
 */
using System;
using ibex4.constants;
using ibex4.utils;
using ibex4.logical;
using ibex4.logging;
using ibex4.utils.helpers;
using ibex4.exceptions;
using ibex4.regularex;
using ibex4.properties;

namespace ibex4.parser2
{
    /// <summary>
    /// Fields are public and changed in place: parse sets is_operand and may retag type, and unit
    /// conversion rewrites value, units and chars.
    /// </summary>
    class Token
    {
        public bool       is_operand;
        public eTokenType type;
        /// <summary>
        /// The lexeme text; make keeps the suffix for cm, mm, px, pt, in and pc tokens but strips
        /// it for % and em.
        /// </summary>
        public String     chars;
        /// <summary>
        /// For numeric tokens the number in the given units; string tokens only get one through
        /// convertFromString.
        /// </summary>
        public float      value;
        public eUnits     units;
        
        public Token()
        {
            
        }
        public Token( eTokenType atype )
        {
            this.type = atype;
        }
        public Token( eTokenType t, String str ) 
        {
            this.type = t;
            this.chars = str;
        }
        
        public Token( eTokenType t, eUnits u, String str )
        {
            this.type = t;
            this.chars = str; 
            this.units = u; 
        }
        
        /// <summary>
        /// Used for numeric tokens: chars keeps the text and value holds the parsed number in units
        /// u.
        /// </summary>
        public Token( eTokenType t, eUnits u, String str, float mps )
        {
            this.type = t;
            this.units = u;
            this.chars = str; 
            this.value = mps; 
        }
        
        /// <summary>
        /// Accepts an optional minus, digits and an optional fraction, or a fraction alone: "12",
        /// "-3.5", "4." and ".5" match, while "1e3" and "+2" do not.
        /// </summary>
        private static RegexWrapper _reNumbers = new RegexWrapper( "^(-?\\d+(\\.\\d*)?|\\.\\d+)$" );
        
        /// <summary>
        /// Trims and lowercases, then parses with ByteHelper.NZFormat; null gives 0, and
        /// unparseable text such as "abc" logs a warning and gives 0 as well.
        /// </summary>
        public static float parseToFloat( String source )
        {
            if( source == null )
            {
                return 0;
            }
            source = source.Trim().ToLower();


            double v = 0;
            try
            {
                v = Convert.ToDouble( source, ByteHelper.NZFormat );
            }
            catch( Exception e )
            {
                Logger.getLogger().warning( "error converting '" + source + "' to double value", e );
            }
            return (float)v;
        }
        
        /// <summary>
        /// Turns a string operand into a length when it ends in a unit, e.g. "3em" becomes 3 with
        /// units PT (an em or px suffix is dropped without scaling; other suffixes keep their units). When chars is empty, units become
        /// MPS with value 0, and the checks below throw on the null or empty text.
        /// </summary>
        private void convertFromString()
        {
            if( units != eUnits.STRING )
            {
                return;
            }
            if( StringHelper.empty( chars ) )
            {
                this.units = eUnits.MPS;
                this.value = 0;
            }
            // Each ending is tried in turn on the text as left by the previous call.
            removeUnitsAndSetValue( "em" );
            removeUnitsAndSetValue( "cm" );
            removeUnitsAndSetValue( "in" );
            removeUnitsAndSetValue( "mm" );
            removeUnitsAndSetValue( "pc" );
            removeUnitsAndSetValue( "pt" );
            removeUnitsAndSetValue( "px" );
        }
        
        /// <summary>
        /// The ending is cut from chars before parsing, so when Convert.ToSingle throws, e.g. for
        /// "xcm", chars is left as "x" and units stay unchanged; on success units come from
        /// unitsForEnding.
        /// </summary>
        private void removeUnitsAndSetValue( String ending )
        {
            if( chars.EndsWith(ending) )
            {
                try
                {
                    chars = chars.Substring( 0, chars.Length-ending.Length );
                    value = Convert.ToSingle( chars, ByteHelper.NZFormat );
                    this.units = unitsForEnding( ending );
                }
                catch( Exception ) 
                {
                }
            }
        }
        
        /// <summary>
        /// cm, in, mm and pc map to their own units; every other ending, here em, pt and px, maps
        /// to PT.
        /// </summary>
        private static eUnits unitsForEnding( String ending )
        {
            switch( ending )
            {
                case "cm": return eUnits.CM;
                case "in": return eUnits.IN;
                case "mm": return eUnits.MM;
                case "pc": return eUnits.PC;
                default: return eUnits.PT;
            }
        }
        
        /// <summary>
        /// Works in two steps: the source is normalised to CM (from MM) or PT (from PC, IN, MPS),
        /// then scaled from CM or PT into dest. E.g. 5 mm to MM goes 5 to 0.5 cm and back to 5; 25
        /// mm to PT goes 2.5 cm, then times CM_TO_PTS. A source outside both families after step
        /// one, such as PX or SCALAR, throws IbexException.
        /// </summary>
        public void convertUnitsTo( eUnits dest )
        {
            // A string token is first parsed into a number with units; without a recognised ending
            // its units remain STRING and the switch below throws.
            if( units == eUnits.STRING )
            {
                convertFromString();
            }
            switch( units )
            {
                case(eUnits.MM):
                {
                    this.value = this.value / 10;
                    this.units = eUnits.CM;
                    break;
                }
                case(eUnits.PC):
                {
                    this.value = this.value * ConverterUtil.PC_TO_PT;
                    this.units = eUnits.PT;
                    break;
                }
                case(eUnits.IN):
                {
                    this.value = this.value * ConverterUtil.IN_TO_PTS;
                    this.units = eUnits.PT;
                    break;
                }
                case(eUnits.MPS):
                {
                    this.value = this.value * ConverterUtil.MPS_TO_PTS;
                    this.units = eUnits.PT;
                    break;
                }
            }
            
            switch( units )
            {
                case(eUnits.CM):
                {
                    switch( dest )
                    {
                        case(eUnits.CM):
                        {
                            break;
                        }
                        case(eUnits.IN):
                        {
                            value = value / ConverterUtil.IN_TO_CMf;
                            break;
                        }
                        case(eUnits.MPS):
                        {
                            value = value * ConverterUtil.CM_TO_MPS;
                            break;
                        }
                        // PX is reachable only from CM; a PT source asked for PX falls to default
                        // and throws.
                        case(eUnits.PX):
                        {
                            value = value * 0.028f;
                            break;
                        }
                        case(eUnits.PT):
                        {
                            value = value * ConverterUtil.CM_TO_PTS;
                            break;
                        }
                        case(eUnits.MM):
                        {
                            value = value * 10f;
                            break;
                        }
                        case(eUnits.PC):
                        {
                            value = value * 2.3620558f;
                            break;
                        }
                        default:
                        {
                            throw new IbexException( "Cannot convert units" );
                        }
                    }
                    break;
                }
                case(eUnits.PT):
                {
                    switch( dest )
                    {
                        case(eUnits.PT):
                        {
                            break;
                        }
                        case(eUnits.IN):
                        {
                            value = value * ConverterUtil.PTS_TO_IN;
                            break;
                        }
                        case(eUnits.MPS):
                        {
                            value = value * ConverterUtil.PTS_TO_MPS;
                            break;
                        }
                        case(eUnits.CM):
                        {
                            value = value * ConverterUtil.PTS_TO_CMf;
                            break;
                        }
                        case(eUnits.MM):
                        {
                            value = value * 0.35277778f;
                            break;
                        }
                        case(eUnits.PC):
                        {
                            value = value * ConverterUtil.PT_TO_PC;
                            break;
                        }
                        default:
                        {
                            throw new IbexException( "Cannot convert units" );
                        }
                    }
                    break;
                }
                default:
                {
                    throw new IbexException( "Cannot convert units" );
                }
            }
            // Set only after scaling succeeded; every failing path has thrown before this point.
            this.units = dest;
        }
        
        /// <summary>
        /// Peeks two tokens ahead, expected to be '(' and whatever follows, then rewinds the
        /// offset; true means the name is followed by "()", e.g. "from-parent()" but not
        /// "from-parent(x)". Both peeked texts go through make as well.
        /// </summary>
        private static bool getArgCountIsZero( ShiftReduceParser parser, eStates state )
        {
            int tmp = parser.getOffset();
            parser.getNextToken( state );
            Token next = parser.getNextToken( state );
            parser.restoreOffset( tmp );
            if( next is CloseBracketToken )
            {
                return true;
            }
            return false;
        }
        
        public static Token make( ShiftReduceParser parser, eStates state, String str )
        {
            // Length suffixes give NUMBER tokens whose value is parseToFloat of the rest, e.g.
            // "2.5cm" gives 2.5 in CM, while "xcm" gives 0 with a logged warning.
            if( str.EndsWith( "cm" ) )
            {
                return new Token( eTokenType.NUMBER, eUnits.CM, str, Token.parseToFloat( str.Substring(0,str.Length-"cm".Length) ) );
            }
            if( str.EndsWith( "mm" ) )
            {
                return new Token( eTokenType.NUMBER, eUnits.MM, str, Token.parseToFloat( str.Substring(0,str.Length-"mm".Length) ) );
            }
            if( str.EndsWith( "px" ) )
            {
                return new Token( eTokenType.NUMBER, eUnits.PX, str, Token.parseToFloat( str.Substring(0,str.Length-"px".Length) ) );
            }
            if( str.EndsWith( "pt" ) )
            {
                return new Token( eTokenType.NUMBER, eUnits.PT, str, Token.parseToFloat( str.Substring(0,str.Length-"pt".Length) ) );
            }
            if( "min".Equals(str) )
            {
                return new Function_Min();
            }
            if( str.EndsWith( "in" ) )
            {  // careful, this test has to be after the test for 'min'
                return new Token( eTokenType.NUMBER, eUnits.IN, str, Token.parseToFloat( str.Substring(0,str.Length-"in".Length) ) );
			}
            if( str.EndsWith( "pc" ) )
            {
                return new Token( eTokenType.NUMBER, eUnits.PC, str, Token.parseToFloat( str.Substring(0,str.Length-"pc".Length) ) );
            }
            // A percentage is taken of the Len the property reports for the container: "50%" of
            // 300 gives 150, and "33%" of 10 gives 3.3, truncated to 3 by the int cast. The token
            // takes that Len's units.
            if( str.EndsWith( "%" ) )
            {
                Property tmp = parser.getPropertyBeingParsed();
                ObjectWithAttributes container = parser.getContainer();
                Len percentage;
                percentage = tmp.getPercentageOf( container );
                str = str.Substring( 0, str.Length-1 );
                float v = Token.parseToFloat( str ) * percentage.value / 100.0f;
                return new Token( eTokenType.NUMBER, percentage.units, str, (int)v );
            }
            // A bare number becomes a SCALAR: with a dot it is parsed as float, otherwise as
            // Int32, so an integer beyond Int32's range throws OverflowException, which parse
            // catches and logs.
            if( _reNumbers.getIsMatch(str) )
            {
                if( str.IndexOf(".") > -1 )
                {
                    return new Token( eTokenType.NUMBER, eUnits.SCALAR, str, Convert.ToSingle(str, ByteHelper.NZFormat ) );
                }
                else
                {
                    return new Token( eTokenType.NUMBER, eUnits.SCALAR, str, Convert.ToInt32(str, ByteHelper.NZFormat ) );
                }
            }

            // An em is resolved to points at once: the font size comes from the container's parent
            // when the property's name equals Ids.names[66], otherwise from the container. "1.5em"
            // at 10pt gives 15, and "1.25em" gives 12.5, truncated to 12.
            if( str.EndsWith("em") )
            {
                float font_size_in_pts = 0;
                Property property_being_parsed = parser.getPropertyBeingParsed();
                ObjectWithAttributes owa = null;
                if( Ids.names[66].Equals(property_being_parsed.getName()) )
                {
                    owa = parser.getContainer().getParent();
                }
                else
                {
                    owa = parser.getContainer();
                }
                font_size_in_pts = owa.get( Ids.FONT_SIZE ).getPts( owa );
                // A zero font size is logged as severe and yields a 0pt token with the suffix
                // still in chars.
                if( font_size_in_pts == 0 )
                {
                    Logger.getLogger().severe( "Cannot evaluate '" + str + "' because attribute evaluation context font size is zero" );
                    return new Token( eTokenType.NUMBER, eUnits.PT, str, 0 );
                }
                str = str.Substring( 0, str.Length-2 );
                float v = Token.parseToFloat( str ) * font_size_in_pts;
                return new Token( eTokenType.NUMBER, eUnits.PT, str, (int)v );
            }
            // The parser state decides the operator: before an operand a sign is unary, after one
            // it is binary.
            if( "-".Equals(str) )
            {
                if( state == eStates.pre_operand )
                {
                    return new Operator_UnaryMinus();
                }
                return new Operator_BinaryMinus();
            }
            if( "+".Equals(str) )
            {
                if( state == eStates.pre_operand )
                {
                    return new Operator_UnaryPlus();
                }
                return new Operator_BinaryPlus();
            }
            if( "*".Equals(str) )
            {
                return new Operator_Times();
            }
            // Both "div" and "/" produce the same divide operator.
            if( "div".Equals(str) )
            {
                return new Operator_Divide();
            }
            if( "/".Equals(str) )
            {
                return new Operator_Divide();
            }
            if( "(".Equals(str) )
            {
                return new OpenBracketToken();
            }
            if( ")".Equals(str) )
            {
                return new CloseBracketToken();
            }
            if( ",".Equals(str) )
            {
                return new CommaToken();
            }
            
            Token T = null;
            
            if( T != null )
            {
                return T;
            }
            
            // The no-argument or one-argument form is chosen by peeking for an empty "()" after
            // the name.
            if( "inherited-property-value".Equals(str) )
            {
                if( getArgCountIsZero(parser,state) )
                {
                    return new Function_InheritedPropertyValue_NoArgs();
                }
                else
                {
                    return new Function_InheritedPropertyValue_OneArg();
                }
            }
            if( "from-table-column".Equals(str) )
            {
                if( getArgCountIsZero(parser,state) )
                {
                    return new Function_FromTableColumn_NoArgs();
                }
                else
                {
                    return new Function_FromTableColumn_OneArg();
                }
            }
            if( "max".Equals(str) )
            {
                return new Function_Max();
            }
            if( "round".Equals(str) )
            {
                return new Function_Round();
            }
            if( "label-end".Equals(str) )
            {
                return new Function_LabelEnd();
            }
            if( "body-start".Equals(str) )
            {
                return new Function_BodyStart();
            }
            if( "abs".Equals(str) )
            {
                return new Function_Abs();
            }
            if( "floor".Equals(str) )
            {
                return new Function_Floor();
            }
            if( "ceiling".Equals(str) )
            {
                return new Function_Ceiling();
            }
            if( "folio-even".Equals(str) )
            {
                return new Function_FolioEven();
            }
            if( "folio-odd".Equals(str) )
            {
                return new Function_FolioOdd();
            }
            if( "available".Equals(str) )
            {
                return new Function_Available();
            }
            if( "from-parent".Equals(str) )
            {
                if( getArgCountIsZero(parser,state) )
                {
                    return new Function_FromParent_NoArgs();
                }
                else
                {
                    return new Function_FromParent_OneArg();
                }
            }
            if( "from-nearest-specified-value".Equals(str) )
            {
                if( getArgCountIsZero(parser,state) )
                {
                    return new Function_FromNearestSpecifiedValue_NoArgs();
                }
                else
                {
                    return new Function_FromNearestSpecifiedValue_OneArg();
                }
            }
            
            // Known ids are STRING tokens; a quoted word longer than two characters is unquoted
            // and checked again, so "'x'" is looked up as x, while "''" is kept as it is.
            if( Ids.nameToId.ContainsKey( str ) )
            {
                return new Token( eTokenType.STRING, str );
            }
            if( str.Length > 2 && str.StartsWith("'") && str.EndsWith("'") )
            { 
                str = str.Substring( 1, str.Length - 2 );
            }
            if( Ids.nameToId.ContainsKey( str ) )
            {
                return new Token( eTokenType.STRING, str );
            }
            // Anything else is UNKNOWN with its possibly unquoted text; parse turns it into a
            // string operand.
            return new Token( eTokenType.UNKNOWN, str ); 
        }
    }
}
