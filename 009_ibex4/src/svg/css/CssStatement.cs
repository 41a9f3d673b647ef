
/*
 * Abstract base for top-level stylesheet statements, usable wherever an ICssValue is expected.
 */
namespace ibex4.svg.css
{
    public abstract class CssStatement : CssObject, ICssValue
    {
        protected CssStatement()
        {
        }
    }
}
