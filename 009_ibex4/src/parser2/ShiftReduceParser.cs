/*
 * Evaluates a property expression, such as sums of lengths, function calls or keywords, and stores
 * the result in the property being parsed. parse compresses whitespace, then pulls lexemes through
 * getNextToken, which hands each to Token.make; operands go on the operand stack, while operators
 * are pushed or reduced as a static decision table dictates for the classification on top of the
 * stack against the incoming one. A two-state flag, before or after an operand, tells Token.make
 * whether + or - is unary, and the final operand's units choose the property type written back.
 */
using System;
using System.Text;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.logging;
using ibex4.logical;
using ibex4.utils.helpers;
using ibex4.properties;
using ibex4.properties.bases;
using ibex4.regularex;
using ibex4.parser;

namespace ibex4.parser2
{
    /// <summary>
    /// Instance fields hold per-expression state (offset, stacks, current token), so an instance
    /// works on one expression at a time; the keyword map and decision table are static and shared.
    /// </summary>
    class ShiftReduceParser : ParserBase
    {
        /// <summary>
        /// Characters that end a word and form tokens of their own; a space ends a word but is
        /// skipped, and a '-' is exempt when the text before it is a keyword prefix.
        /// </summary>
        private const string SPECIAL = "-+/* (),";
        /// <summary>
        /// Fixed results for a few literal expressions, matched against the raw expression text so
        /// parse can skip tokenizing them.
        /// </summary>
        private ExtendedMap<Object,Object> _common_expressions = new ExtendedMap<Object,Object>();
        /// <summary>
        /// Keys are the hyphen-joined leading parts of hyphenated ids plus the fixed entries below;
        /// getNextToken only checks whether a key exists, to keep a hyphen inside a word.
        /// </summary>
        private static ExtendedMap<Object,Object> _static_keywords = new ExtendedMap<Object,Object>();
        /// <summary>
        /// Maps the classification on top of the operator stack and that of the incoming operator
        /// to push, operate, discard or a precedence check.
        /// </summary>
        private  static DecisionTable _static_decision_table = new DecisionTable();
        private static byte[] _lock = new byte[0];
        /// <summary>
        /// Read position in _expression; getNextToken advances it, and Token's lookahead rewinds it
        /// through restoreOffset.
        /// </summary>
        private int _offset;
        /// <summary>
        /// The expression with line breaks and tabs removed and space runs collapsed, as built by
        /// parse.
        /// </summary>
        public char[] _expression;
        private Property _property_being_parsed;
        /// <summary>
        /// Context element Token.make uses for percentage bases and font sizes; assigned only once
        /// parse gets past its early returns.
        /// </summary>
        private ObjectWithAttributes _container;
        /// <summary>
        /// The token just read; shift pushes it, so it must be an Operator whenever shift runs.
        /// </summary>
        private Token _current;
        private OperandStack  _operands = new OperandStack();
        private OperatorStack _operators = new OperatorStack();

        /*
         * SHIFT:    input operand      -> push onto stack
         *                 operator     -> push onto operator stack
         *                 
         *                 
         * REDUCE:      pop operator from operator stack
         *              pop operand 1 from operand stack
         *              pop operand 2 from operand stack
         *              operator.evaluate( operand1, operand2 )
         *              
         */
        
        public ShiftReduceParser()
        {
            // These exact strings bypass tokenizing and apply a fixed typed value through setFrom.
            _common_expressions["0"]   = new GenericProperty(EPropertyType.integer  , "0");
            _common_expressions["1"]   = new GenericProperty(EPropertyType.integer  , "1");
            _common_expressions["0pt"] = new GenericProperty(EPropertyType.length_pt, "0");
            _common_expressions["2pt"] = new GenericProperty(EPropertyType.length_pt, "2");
            _common_expressions["0%"]  = new GenericProperty(EPropertyType.percentage , "0");
            
            // The lock serialises constructors writing the shared static tables; keywords are
            // built once, while the decision table cells are set again on every construction with
            // the same values.
            lock( _lock )
            {
                if( _static_keywords.size() == 0 )
                {
                    // For an id with parts x-y-z the inner loop stops before the last part and
                    // adds x and x-y as keys, so the tokenizer keeps reading through each hyphen;
                    // the full id itself is not added.
                    for( int i=0; i<Ids.names.Length; i++ )
                    {
                        String id = Ids.names[i];
                        if( id != null && id.IndexOf( "-" ) > -1 )
                        {
                            String [] items = RegexWrapper.Split( id, "-" );
                            StringBuilder curr = new StringBuilder();
                            for( int j=0; j<items.Length-1; j++ )
                            {
                                if( j > 0 )
                                {
                                    curr.Append( "-" );
                                }
                                curr.Append( items[j] );
                                String v = curr.ToString();
                                _static_keywords.setString( v, v );
                            }
                        }
                    }
                    // Each leading part of a full function name is a key, e.g. while reading
                    // "from-nearest-specified-value" the text before each hyphen is "from",
                    // "from-nearest" and "from-nearest-specified", all present, so the name is
                    // read as one word.
                    _static_keywords.setString( "inherited-property-value" , "inherited-property-value" );
                    _static_keywords.setString( "inherited-property"       , "inherited-property-value" );
                    _static_keywords.setString( "inherited"                , "inherited-property-value" );
                    _static_keywords.setString( "from-table-column"        , "from-table-column"        );
                    _static_keywords.setString( "from-table"               , "from-table-column"        );
                    _static_keywords.setString( "from"                     , "from-table-column"        );
                    _static_keywords.setString( "from-nearest-specified"   , "from-nearest-specified-value" );
                    _static_keywords.setString( "from-nearest"             , "from-nearest-specified-value" );
                    _static_keywords.setString( "label"                    , "label-start-and-end"          );
                    _static_keywords.setString( "body"                     , "body-start-and-end"           );
                    _static_keywords.setString( "proportional-column-width", "proportional-column-width"    );
                    _static_keywords.setString( "proportional-column"      , "proportional-column-width"    );
                    _static_keywords.setString( "proportional"             , "proportional-column-width"    );
                    _static_keywords.setString( "folio"                    , "folio-odd"                    );
                    _static_keywords.setString( "folio"                    , "folio-even"                   );
                }
                
                // Row is the classification on top of the operator stack, column the incoming
                // token's: push shifts, operate reduces first, oops and oops_associativity go to
                // precedence checks, discard drops the token. Pairs not listed stay unset, and
                // parse rejects a cell that reads back as undefined.
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.prefix             , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.postfix            , eDecision.oops    );
                // An infix operator right after a prefix operator is not pushed blindly; the oops
                // path compares their precedence.
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.infix              , eDecision.oops    );
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.confix_open        , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.confix_or_function_close, eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.function_open      , eDecision.oops    );
                // A pending prefix operator is applied when the input ends or a comma arrives,
                // e.g. the unary minus in "-3".
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.end_of_input       , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.prefix           , eOperatrClassifictn.comma              , eDecision.operate );
                
                _static_decision_table.set( eOperatrClassifictn.postfix          , eOperatrClassifictn.postfix            , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.postfix          , eOperatrClassifictn.infix              , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.postfix          , eOperatrClassifictn.confix_or_function_close, eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.postfix          , eOperatrClassifictn.function_open      , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.postfix          , eOperatrClassifictn.end_of_input       , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.postfix          , eOperatrClassifictn.comma              , eDecision.operate );
                
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.prefix             , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.postfix            , eDecision.oops    );
                // Two infix operators meeting are settled by precedence(), which reduces or
                // pushes.
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.infix              , eDecision.oops_associativity );
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.confix_open        , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.confix_or_function_close, eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.function_open      , eDecision.oops    );
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.end_of_input       , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.infix            , eOperatrClassifictn.comma              , eDecision.operate );

                // Inside an open bracket new operators are pushed, so they are applied before the
                // bracket closes.
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.prefix             , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.postfix            , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.infix              , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.confix_open        , eDecision.push    );
                // A close bracket meeting its open bracket triggers reduce(true), which unwinds to
                // the open bracket; on this path the close itself is not pushed.
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.confix_or_function_close , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.function_open      , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.end_of_input       , eDecision.operate );
                // A comma directly over an open bracket is dropped, leaving the previous argument
                // on the operand stack as its own operand.
                _static_decision_table.set( eOperatrClassifictn.confix_open      , eOperatrClassifictn.comma              , eDecision.discard );
                
                _static_decision_table.set( eOperatrClassifictn.confix_or_function_close, eOperatrClassifictn.prefix             , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.confix_or_function_close, eOperatrClassifictn.postfix            , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.confix_or_function_close, eOperatrClassifictn.infix              , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.confix_or_function_close, eOperatrClassifictn.confix_open        , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.confix_or_function_close, eOperatrClassifictn.confix_or_function_close , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.confix_or_function_close, eOperatrClassifictn.function_open      , eDecision.operate );
                _static_decision_table.set( eOperatrClassifictn.confix_or_function_close, eOperatrClassifictn.end_of_input       , eDecision.operate );
                
                // A function_open on top pushes every listed incoming classification except end of
                // input, so its bracket and arguments stack above it.
                _static_decision_table.set( eOperatrClassifictn.function_open    , eOperatrClassifictn.prefix             , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.function_open    , eOperatrClassifictn.postfix            , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.function_open    , eOperatrClassifictn.infix              , eDecision.push    ); 
                _static_decision_table.set( eOperatrClassifictn.function_open    , eOperatrClassifictn.confix_open        , eDecision.push   );
                _static_decision_table.set( eOperatrClassifictn.function_open    , eOperatrClassifictn.confix_or_function_close , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.function_open    , eOperatrClassifictn.function_open      , eDecision.push    );
                _static_decision_table.set( eOperatrClassifictn.function_open    , eOperatrClassifictn.end_of_input       , eDecision.operate );
                
                _static_decision_table.set( eOperatrClassifictn.comma            , eOperatrClassifictn.prefix             , eDecision.operate);
                _static_decision_table.set( eOperatrClassifictn.comma            , eOperatrClassifictn.postfix            , eDecision.operate);
                _static_decision_table.set( eOperatrClassifictn.comma            , eOperatrClassifictn.infix              , eDecision.operate);
                _static_decision_table.set( eOperatrClassifictn.comma            , eOperatrClassifictn.confix_open        , eDecision.operate);
                _static_decision_table.set( eOperatrClassifictn.comma            , eOperatrClassifictn.confix_or_function_close , eDecision.operate);
                _static_decision_table.set( eOperatrClassifictn.comma            , eOperatrClassifictn.function_open      , eDecision.operate);
                _static_decision_table.set( eOperatrClassifictn.comma            , eOperatrClassifictn.end_of_input       , eDecision.operate);
            }
        }
        
        public Token additiveExpression()
        {
            return null;
        }
        
        /// <summary>
        /// Applies the same unit rules as ParserHelper.makeUnitsSame with a's units as the target.
        /// E.g. a = 2 cm and b = 10 mm calls b.convertUnitsTo(CM), which turns 10 mm into 1 cm.
        /// </summary>
        public void makeUnitsSame( Token a, Token b )
        {
            if( a == null || b  == null )
            {
                return;
            }
            
            if( a.units == b.units )
            {
                return;
            }
            
            // A bare number adopts the other token's units without any change of value, e.g. 2
            // beside 3pt becomes 2pt.
            if( a.units == eUnits.NONE || a.units == eUnits.SCALAR )
            {
                a.units = b.units;
                return;
            }
            
            if( b.units == eUnits.NONE || b.units == eUnits.SCALAR )
            {
                b.units = a.units;
                return;
            }
            
            // Differing real units: b is rescaled into a's units, and convertUnitsTo throws
            // IbexException for pairs it cannot map, such as a px source.
            b.convertUnitsTo( a.units );
        }
        
        /// <summary>
        /// getOffset and restoreOffset let Token's lookahead peek at tokens and then rewind; only
        /// the offset is restored, not the stacks.
        /// </summary>
        public int getOffset()
        {
            return _offset;
        }
        
        public void restoreOffset( int value )
        {
            _offset = value;
        }
        
        /// <summary>
        /// Cuts the next lexeme starting at _offset and passes it to Token.make with the current
        /// state, or returns an EofToken when only blanks remain. E.g. "2pt+3pt" yields "2pt", "+",
        /// "3pt", then EOF; "10-2" splits at the hyphen because "10" is no keyword prefix.
        /// </summary>
        public Token getNextToken( eStates state )
        {
            int start_offset = _offset;
            // a marks the start of the lexeme and moves past leading blanks so they are excluded.
            int a = start_offset;
            char ch;
            String str;
            
            while( _offset < _expression.Length )
            {
                if( (_offset - a) == 1 )
                {
                    if( _expression[a] == '(' )
                    {
                        return new OpenBracketToken();
                    }
                    else if( _expression[a] == ')' )
                    {
                        return new CloseBracketToken();
                    }
                }
                    
                if( _offset >= _expression.Length )
                {
                    break;
                }
                ch = _expression[_offset];
                bool is_special = false;
                if( SPECIAL.IndexOf(ch) >= 0 )
                {
                    is_special = true;
                }
                // A hyphen normally splits, but if the text read so far is a keyword prefix, also
                // after a leading quote, it stays in the word, so "from-table-column" is one
                // lexeme.
                if( ch == '-' )
                {
                    String tmp = new String( _expression, a, _offset-a );
                    if( _static_keywords.ContainsKey(tmp) )
                    {
                        is_special = false;
                    }
                    if( tmp.Length > 1 && tmp.StartsWith("'") )
                    {
                        tmp = tmp.Substring(1);
                        if( _static_keywords.ContainsKey(tmp) )
                        {
                            is_special = false;
                        }
                    }
                }
                
                if( !is_special )
                {
                    _offset++;
                }

                else if( ch == ' ' || ch == '\t' )
                {
                    // A blank ends a word already started; before any word it is skipped by moving
                    // both a and _offset.
                    if( _offset > a )
                    {
                        break;
                    }
                    a++;
                    _offset++;
                }
                else
                {
                    // An operator, bracket or comma ends a pending word and is left for the next
                    // call; with no pending word it is consumed as a one-character token.
                    if( _offset-a != 0 )
                    {
                        break;
                    }
                    _offset++;
                    break;
                }
            }
            if( _offset == a )
            {
                return new EofToken();
            }
            str = new String( _expression, a, _offset-a );

            // Token.make may call back into this parser to peek ahead and reads the property and
            // container for % and em.
            return Token.make( this, state, str );
        }
        
        public Property getPropertyBeingParsed()
        {
            return _property_being_parsed;
        }
        
        public ObjectWithAttributes getContainer()
        {
            return _container;
        }
        
        /// <summary>
        /// The cast throws if _current is an operand; parse's catch then logs it.
        /// </summary>
        private void shift()
        {
            _operators.push( (Operator)_current );
        }
        
        /// <summary>
        /// Pops one operator and evaluates it against the operand stack. With check_current, a
        /// current close bracket instead unwinds to its open bracket, as does end of input meeting
        /// a close bracket on top.
        /// </summary>
        private void reduce( bool check_current )
        {
            if( check_current && _current is CloseBracketToken )
            {
                reduceCloseBracket();
                return;
            }
            if( _operators.size() < 1 )
            {
                throw new Exception( "not enough operators on stack" );
            }
            Token tmp = _operators.pop();
            if( check_current && (_current is EofToken) && (tmp is CloseBracketToken) )
            {
                reduceCloseBracket();
                return;
            }
            // An EofToken is pushed when end of input meets an empty operator stack, e.g. for the
            // expression "5"; popping it later must evaluate nothing.
            if( ((Operator)tmp).classification == eOperatrClassifictn.end_of_input )
            {
                return;
            }
            Operator s = (Operator)tmp;
            s.evaluate( this, _operands );
        }
        
        /// <summary>
        /// Evaluates operators from the top down to the matching open bracket, then pops that
        /// bracket; in "(2+3)*4" the sum is evaluated when ')' arrives and '*' is then pushed onto
        /// the emptied stack. An end-of-input marker stops it early and leaves the bracket in
        /// place.
        /// </summary>
        private void reduceCloseBracket()
        {
            while( !(_operators.peek() is OpenBracketToken) )
            {
                Operator s = _operators.pop();
                if( s.classification == eOperatrClassifictn.end_of_input )
                {
                    return;
                }
                s.evaluate( this, _operands );
            }
            _operators.pop();  // pop the open bracket
            
            if( _operators.empty() )
            {
                return;
            }
            Operator top = _operators.peek();
        }
        
        private void precedenceAssociativity()
        {
            if( _current is CommaToken )
            {
                precedenceAssociativity_Comma();
                return;
            }
            precedence();
        }
        
        /// <summary>
        /// Reduces one pending infix operator so the argument before the comma is complete; the
        /// comma is not pushed, and any other top is left alone.
        /// </summary>
        private void precedenceAssociativity_Comma()
        {
            Operator last = _operators.peek();
            if( last.classification == eOperatrClassifictn.infix )
            {
                reduce( false );
                return;
            }
        }
        
        /// <summary>
        /// Higher precedence on the incoming operator is pushed over the top one. Otherwise the top
        /// is reduced and the new one pushed, so equal precedence groups left to right, e.g.
        /// "8-2-1" gives 5. When the top is stronger, every pending infix operator at least as
        /// strong as the incoming one is reduced before the push.
        /// </summary>
        private void precedence()
        {
            // peek needs a non-empty operator stack; both callers in parse reach this only with an
            // operator on top.
            Operator last = _operators.peek();
            if( !(_current is Operator) )
            {
                throw new ParseFailedException( new String(_expression) );
            }
            Operator curr = (Operator)_current;
            if( last.precedence < curr.precedence )
            {
                shift();
            }
            else if( last.precedence > curr.precedence )
            {
                reduce( false );
                // The loop stops at any non-infix entry such as an open bracket, so reduction
                // never crosses into an enclosing group.
                while( !_operators.empty() && _operators.peek().classification == eOperatrClassifictn.infix && _operators.peek().precedence >= curr.precedence )
                {
                    reduce( false );
                }
                shift();
            }
            else
            {
                reduce( false );
                shift();
            }
        }

        
        /// <summary>
        /// Resets the stacks, normalises the text, then either applies a shortcut or runs the
        /// shift-reduce loop and writes the result into property. Empty input yields an empty
        /// string; any failure inside the loop writes nothing and is only logged.
        /// </summary>
        public override void parse( ObjectWithAttributes container, Property property, String expr )
        {
            // Stacks are cleared first because a failed earlier parse can leave entries behind.
            _operands.clear();
            _operators.clear();
            _property_being_parsed = property;

            if( expr == null || expr.Length == 0 )
            {
                _property_being_parsed.set( EPropertyType.strng, "" );
                return;
            }
            // Text that StringHelper.empty treats as empty is handled the same way.
            if( StringHelper.empty( expr ) )
            {
                _property_being_parsed.set( EPropertyType.strng, "" );
                return;
            }
            // Newlines, carriage returns and tabs are dropped and each run of spaces becomes one
            // space: "a \t b" becomes "a b", while "2\tpt" becomes "2pt" because the tab is
            // removed rather than turned into a space.
            char [] array = new char[ expr.Length ];
            int os = 0;
            for( int i=0; i<expr.Length; i++ )
            {
                char ch = expr[i];
                switch( ch )
                {
                    case '\n':
                    {
                        continue;
                    }
                    case '\r':
                    {
                        continue;
                    }
                    case '\t':
                    {
                        continue;
                    }
                    case ' ':
                    {
                        // A space is kept at the start or after a non-space, so consecutive
                        // spaces, even across a removed tab, collapse to one.
                        if( (os == 0) || (os > 0 && array[os-1] != ' ') )
                        {
                            array[os] = ch;
                            os++;
                        }
                        break;
                    }
                    default:
                    {
                        array[os] = ch;
                        os++;
                        break;
                    }
                }
            }

            // Shrink the buffer to the kept characters so _expression.Length bounds the tokenizer.
            if( os < array.Length )
            {
                char [] tmp = array;
                array = new char[ os ];
                Array.Copy( tmp, 0, array, 0, os );
            }
            
            _expression = array;
            // Input made only of line breaks or tabs is empty after compression and ends here.
            if( StringHelper.empty( _expression ) )
            {
                _property_being_parsed.set( EPropertyType.strng, "" );
                return;
            }

            // The shortcut is looked up with the original expr, not the compressed text, so "0"
            // hits it but "0 " takes the full parse.
            Property p = (Property)_common_expressions[expr];
            if( p != null )
            {
                _property_being_parsed.setFrom( p );
                return;
            }
            _offset = 0;
            _container = container;
            bool file = false;
            // Starting in pre_operand makes a leading + or - unary.
            eStates state = eStates.pre_operand;
            
            try
            {
                while( !file )
                {
                    _current = getNextToken(state);

                    // A word Token.make could not classify is still accepted as a string operand,
                    // e.g. a quoted word not found in Ids.nameToId.
                    if( _current.type == eTokenType.UNKNOWN )
                    {
                        _current.type = eTokenType.STRING;
                        _current.is_operand = true;
                    }
                    else if( _current.type == eTokenType.NUMBER || _current.type == eTokenType.STRING )
                    {
                        _current.is_operand = true;
                    }

                    if( _current.is_operand )
                    {
                        _operands.push( _current );
                    }
                    else
                    {
                        if( _operators.empty() )
                        {
                            shift();
                        }
                        else
                        {
                            Operator top = _operators.peek();
                            Operator curr = (Operator)_current;
                            eOperatrClassifictn top_c  = top.classification;
                            eOperatrClassifictn curr_c = curr.classification;
                            
                            // The decision depends only on the two classifications; precedence
                            // values are consulted later in precedence().
                            eDecision z = _static_decision_table.get( top_c, curr_c );

                            if( z == eDecision.undefined )
                            {
                                throw new ParseFailedException( "unable to parse " + new String( _expression ) +  " (decision table empty)" );
                            }
                            if( z == eDecision.push )
                            {
                                shift();
                            }
                            else if( z == eDecision.operate )
                            {
                                // Reduce first, then decide whether the incoming operator still
                                // needs a place: close brackets, end of input and commas have done
                                // their work by triggering the reduction and are not pushed.
                                reduce( true );
                                if( curr_c != eOperatrClassifictn.confix_or_function_close && curr_c != eOperatrClassifictn.end_of_input && curr_c != eOperatrClassifictn.comma )
                                {
                                    // After the reduction an infix operator may face another infix
                                    // operator; precedence() settles that pair instead of pushing
                                    // blindly.
                                    if( curr_c == eOperatrClassifictn.infix && !_operators.empty() && _operators.peek().classification == eOperatrClassifictn.infix )
                                    {
                                        precedence();
                                    }
                                    else
                                    {
                                        shift();
                                    }
                                }
                            }
                            else if( z == eDecision.oops )
                            {
                                precedence();
                            }
                            
                            else if( z == eDecision.oops_associativity )
                            {
                                // oops_associativity cells go through the comma-aware check; any
                                // other decision, such as discard, leaves both stacks unchanged
                                // and drops the token.
                                precedenceAssociativity();
                            }
                            else
                            {
                            }
                        }
                    }
                    
                    // After an operand the state is post_operand; an infix operator or a function
                    // opener returns it to pre_operand, while prefix operators and open brackets
                    // leave it there. So in "2--3" the first '-' is binary and the second unary.
                    switch( state )
                    {
                        case eStates.pre_operand:
                        {
                            if( _current.is_operand )
                            {
                                state = eStates.post_operand;
                            }
                            break;
                        }
                        case eStates.post_operand:
                        {
                            if( _current is Operator )
                            {
                                Operator o = (Operator)_current;
                                if( o.classification == eOperatrClassifictn.infix || o.classification == eOperatrClassifictn.function_open )
                                {
                                    state = eStates.pre_operand;
                                }
                            }
                            break;
                        }
                    }
                    if( _current is EofToken )
                    {
                        file = true;
                    }
                }
                if( file )
                {
                    // Drain every remaining operator top down; an end marker left on the stack is
                    // popped without effect.
                    while( _operators.size() > 0 )
                    {
                        reduce( false );
                    }
                }
                // Exactly two leftover operands, e.g. the juxtaposed "1pt 2pt", are combined with
                // an implicit binary plus; three or more are rejected.
                if( _operands.size() > 1 )
                {
                    if( _operands.size() == 2 )
                    {
                        _operators.push( new Operator_BinaryPlus() );
                        reduce( false );
                    }
                    else
                    {
                        throw new Exception( "more than one operand left on stack" );
                    }
                }
                if( _operands.size() < 1 )
                {
                    throw new Exception( "no operands left on stack" );
                }
                
                // The top operand is the result; its units pick the property type, and numbers are
                // formatted with ByteHelper.NZFormat.
                Token result = _operands.peek();
                
                switch( result.units )
                {
                    case(eUnits.CM):
                    {
                        _property_being_parsed.set( EPropertyType.length_cm, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    case(eUnits.PX):
                    {
                        _property_being_parsed.set( EPropertyType.length_px, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    case(eUnits.EM):
                    {
                        _property_being_parsed.set( EPropertyType.length_em, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    case(eUnits.MM):
                    {
                        _property_being_parsed.set( EPropertyType.length_mm, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    // Points go through setPts with a "pt" suffix rather than a typed set call.
                    case(eUnits.PT):
                    {
                        _property_being_parsed.setPts( Convert.ToString(result.value, ByteHelper.NZFormat) + "pt" );
                        break;
                    }
                    case(eUnits.PC):
                    {
                        _property_being_parsed.set( EPropertyType.length_pc, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    case(eUnits.IN):
                    {
                        _property_being_parsed.set( EPropertyType.length_in, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    case(eUnits.NONE):
                    case(eUnits.SCALAR):
                    {
                        _property_being_parsed.set( EPropertyType.number, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    case(eUnits.MPS):
                    {
                        _property_being_parsed.set( EPropertyType.length_mps, Convert.ToString(result.value, ByteHelper.NZFormat) );
                        break;
                    }
                    // String and color results keep the token's text rather than its numeric
                    // value.
                    case(eUnits.STRING):
                    {
                        _property_being_parsed.set( EPropertyType.strng, result.chars );
                        break;
                    }
                    case(eUnits.COLOR):
                    {
                        _property_being_parsed.set( EPropertyType.color, result.chars );
                        break;
                    }
                    // Any other unit is logged as severe and the property is left unset.
                    default:
                    {
                        Logger.getLogger().severe( "Failed to set property, missing units in case statement result.= " + result.units.ToString() );
                        break;
                    }
                }
            }
            catch(Exception e)
            {
                // Every exception from tokenizing, casting, unit conversion or evaluation lands
                // here; it is logged at info level and not rethrown.
                Logger.getLogger().info( "error parsing expression "  + expr + " [" + e.Message + "]" );
            }
            
        }
    }
}
