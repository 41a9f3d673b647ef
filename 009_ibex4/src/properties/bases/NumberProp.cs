/*
 * A number property that first checks for an arithmetic expression such as 2*3 and stores it
 * whole. Any other value goes to the base parser.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class NumberProp : Property
    {
        public NumberProp(FRenderingContext rc) : base(rc)
        {
            _type = EPropertyType.number;
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            if (LengthPercentage.setIfExpression(this,s))
            {
                return;
            }
            base.setSpecified(rc, s);
        }
    }
}
