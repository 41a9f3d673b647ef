/*
 * Root of a parsed stylesheet, holding its statements in order in one list.
 */
using ibex4.formattingobjects;

namespace ibex4.svg.css
{
    class CssStyleSheet : CssObject
    {
        private ExtendedList<object> statements = new ExtendedList<object>();

        public ExtendedList<object> getStatements()
        {
            return this.statements;
        }
    }
}
