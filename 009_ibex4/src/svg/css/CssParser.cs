/*
 * Builds a CssStyleSheet tree from style text in one forward scan over a single cursor. The
 * constructor strips comments first. getStyleSheet then parses once and caches the result.
 * parseStatements loops over the text: a '@' goes to parseAtRule, which calls parseStatements
 * again for a braced block, and anything else goes to parseRuleSet. Each parse method moves _pos
 * past what it read, so the next one starts where it stopped.
 */
using ibex4.formattingobjects;
using System;
using System.Text;

namespace ibex4.svg.css
{
    /// <summary>
    /// Parses the text of an SVG style element into a style sheet: rule sets (comma-separated
    /// selectors, each declaration's value kept whole as one string) and at-rules, whose block
    /// holds the statements inside it. Comments are skipped.
    /// </summary>
    class CssParser
    {
        private readonly string _source;
        private readonly string _text;
        /// <summary>
        /// Shared cursor into _text. It is only moved forward, and every parse method leaves it
        /// just after the text it consumed.
        /// </summary>
        private int _pos;
        /// <summary>
        /// Null until the first getStyleSheet call, which fills it; later calls reuse it.
        /// </summary>
        private CssStyleSheet _sheet;

        /// <summary>
        /// source names where the text came from, for messages; it may be null.
        /// </summary>
        public CssParser(string source, string text)
        {
            _source = source;
            // Comments are removed once here, so the scanning code never has to recognise them.
            // Null text is treated as empty and gives an empty sheet.
            _text = stripComments(text ?? "");
        }

        public CssStyleSheet getStyleSheet()
        {
            if (_sheet == null)
            {
                _sheet = new CssStyleSheet();
                // Start the scan from the beginning of the text for the single parse.
                _pos = 0;
                parseStatements(_sheet.getStatements(), false);
            }
            return _sheet;
        }

        private static string stripComments(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                if (text[i] == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 2;
                    sb.Append(' ');
                }
                else
                {
                    sb.Append(text[i++]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads statements until the end of the text, or until the closing brace of a block.
        /// </summary>
        private void parseStatements(ExtendedList<object> into, bool inBlock)
        {
            while (true)
            {
                skipSpace();
                if (_pos >= _text.Length)
                {
                    return;
                }
                char c = _text[_pos];
                // A '}' ends the current block when parsing inside one. At top level there is
                // nothing to close, so the brace is stepped over and scanning goes on.
                if (c == '}')
                {
                    _pos++;
                    if (inBlock)
                    {
                        return;
                    }
                    continue;
                }
                // HTML comment markers are dropped as single tokens, and the text between them is
                // still parsed as statements. The IndexOf check only succeeds when the marker
                // starts exactly at the cursor.
                if (c == '<' && _text.IndexOf("<!--", _pos, StringComparison.Ordinal) == _pos)
                {
                    _pos += 4;
                    continue;
                }
                if (c == '-' && _text.IndexOf("-->", _pos, StringComparison.Ordinal) == _pos)
                {
                    _pos += 3;
                    continue;
                }
                if (c == '@')
                {
                    into.Add(parseAtRule());
                }
                else
                {
                    CssRuleSet set = parseRuleSet();
                    if (set != null)
                    {
                        into.Add(set);
                    }
                }
            }
        }

        private CssAtRule parseAtRule()
        {
            // Step over the '@'; the ident starts right after it.
            _pos++;
            int start = _pos;
            // The ident is letters, digits and hyphens, so "@font-face" gives "font-face".
            while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '-'))
            {
                _pos++;
            }
            CssAtRule rule = new CssAtRule();
            rule.setIdent(_text.Substring(start, _pos - start));
            // The at-rule's value is the text up to the first '{' or ';'. For "@media print { ...
            // }" the ident is "media" and the value is "print".
            int end = _text.IndexOfAny(new char[] { '{', ';' }, _pos);
            if (end < 0)
            {
                // With neither character present, the value runs to the end of the text.
                end = _text.Length;
            }
            rule.setValue(_text.Substring(_pos, end - _pos).Trim());
            _pos = end;
            if (_pos < _text.Length && _text[_pos] == '{')
            {
                _pos++;
                CssBlock block = new CssBlock();
                // The block's contents are parsed as statements with inBlock true. That call
                // returns after consuming the matching '}', and nested at-rules can open further
                // blocks the same way.
                parseStatements(block.getValues(), true);
                rule.setBlock(block);
            }
            else if (_pos < _text.Length)
            {
                // Step over the ';' that ends a block-less at-rule.
                _pos++;
            }
            return rule;
        }

        private CssRuleSet parseRuleSet()
        {
            // Selector text is everything before the next '{'. If there is none, the rest of the
            // text is dropped, the cursor goes to the end and null is returned, so the statement
            // loop then finishes.
            int open = _text.IndexOf('{', _pos);
            if (open < 0)
            {
                _pos = _text.Length;
                return null;
            }
            CssRuleSet set = new CssRuleSet();
            // The selector text is split on commas, and empty pieces are skipped: "g, , rect"
            // gives two selectors.
            foreach (string s in _text.Substring(_pos, open - _pos).Split(','))
            {
                string selectorText = s.Trim();
                if (selectorText.Length > 0)
                {
                    CssSelector selector = new CssSelector();
                    selector.setValue(selectorText);
                    set.getSelectors().Add(selector);
                }
            }
            // The body ends at the first '}' after the '{', with no brace matching inside values.
            // A missing '}' makes the body run to the end of the text.
            int close = _text.IndexOf('}', open + 1);
            if (close < 0)
            {
                close = _text.Length;
            }
            // Declarations are split on ';'. A piece with no colon, or one that starts with a
            // colon, is skipped. "fill: red; stroke:blue" gives property "fill" with value "red"
            // and "stroke" with value "blue". Each value is kept whole as one CssString in a
            // CssValueList.
            foreach (string d in _text.Substring(open + 1, close - open - 1).Split(';'))
            {
                int colon = d.IndexOf(':');
                if (colon <= 0)
                {
                    continue;
                }
                CssDeclaration declaration = new CssDeclaration();
                declaration.setProperty(d.Substring(0, colon).Trim());
                CssValueList values = new CssValueList();
                CssString value = new CssString();
                value.setValue(d.Substring(colon + 1).Trim());
                values.getValues().Add(value);
                declaration.setValue(values);
                set.getDeclarations().Add(declaration);
            }
            // Move past the '}'. The value is clamped to the text length for the case where the
            // body ran to the end.
            _pos = Math.Min(close + 1, _text.Length);
            return set;
        }

        private void skipSpace()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
            {
                _pos++;
            }
        }
    }
}
