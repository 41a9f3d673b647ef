/*
 * Holds the contents of a braced block as an untyped, ordered list of parsed objects.
 */
using ibex4.formattingobjects;

namespace ibex4.svg.css
{
    class CssBlock : CssObject, ICssValue
    {
        private ExtendedList<object> values = new ExtendedList<object>();

        public ExtendedList<object> getValues()
        {
            return this.values;
        }
    }
}
