/*
 * A string property typed as integer. getIsForced returns true only when the specified text is
 * exactly force.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
   abstract class PrecedenceBaseProperty : StringProperty
   {
        public PrecedenceBaseProperty(FRenderingContext rc) : base(rc)
        {
            _type = EPropertyType.integer;
        }
        public bool getIsForced()
        {
            return "force".Equals(getSpecifiedWithUnits());
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            base.setSpecified(rc, s);
        }
   }
}
