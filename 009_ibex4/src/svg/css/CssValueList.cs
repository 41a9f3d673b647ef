/*
 * Holds the ordered values of a declaration in an untyped list filled in place.
 */
using ibex4.formattingobjects;

namespace ibex4.svg.css
{
    class CssValueList : CssObject
    {
        private ExtendedList<object> values = new ExtendedList<object>();

        public ExtendedList<object> getValues()
        {
            return this.values;
        }
    }
}
