/*
 * Base for integer properties. The constructor only presets the type to integer.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class IntegerInherit : Property
    {
        public IntegerInherit(FRenderingContext rc) : base(rc)
        {
            _type = EPropertyType.integer;
        }
    }
}
