/*
 * Base for number properties. The constructor only presets the type to number.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class NumberInherit : Property
    {
        public NumberInherit(FRenderingContext rc) : base(rc)
        {
            _type = EPropertyType.number;
        }
    }
}
