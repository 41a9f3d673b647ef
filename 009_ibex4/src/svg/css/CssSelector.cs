/*
 * Represents a selector as a plain string value inherited from CssString.
 */
using ibex4.formattingobjects;

namespace ibex4.svg.css
{
    class CssSelector : CssString
    {
    }
}
