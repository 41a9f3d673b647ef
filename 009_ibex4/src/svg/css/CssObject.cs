
/*
 * Empty abstract base shared by the parsed stylesheet types.
 */
namespace ibex4.svg.css
{
    public abstract class CssObject
    {
        protected CssObject()
        {
        }
    }
}
