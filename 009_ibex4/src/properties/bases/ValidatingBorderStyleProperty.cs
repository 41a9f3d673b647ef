/*
 * A string-typed border-style property whose setSpecified passes every value straight to the
 * string base, with no check here.
 */
using ibex4.constants;
using ibex4.renderer;
namespace ibex4.properties.bases
{
    abstract class ValidatingBorderStyleProperty : StringProperty
    {
        public ValidatingBorderStyleProperty(FRenderingContext rc) : base(rc)
        {
            _type = EPropertyType.strng;
        }
        public override void setSpecified(FRenderingContext rc, string value)
        {
            base.setSpecified(rc, value);
        }
    }
}
