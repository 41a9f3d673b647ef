/*
 * Holds one ordinary rule: the selectors it applies to and the declarations it sets.
 */
using ibex4.formattingobjects;

namespace ibex4.svg.css
{
    class CssRuleSet : CssStatement
    {
        /// <summary>
        /// Both lists are created once and only handed out by reference, so callers fill them in
        /// place.
        /// </summary>
        private readonly ExtendedList<object> selectors = new ExtendedList<object>();
        private readonly ExtendedList<object> declarations = new ExtendedList<object>();

        public ExtendedList<object> getSelectors()
        {
            return this.selectors;
        }

        public ExtendedList<object> getDeclarations()
        {
            return this.declarations;
        }
    }
}
