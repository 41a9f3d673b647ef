/*
 * An integer property in which no-limit is stored as the number 200000. Every other value goes to
 * the integer base unchanged.
 */
using ibex4.renderer;
namespace ibex4.properties.bases
{
    abstract class HandCodedMaximumRepeatsProperty : IntegerInherit
    {
        public bool force_;
        public HandCodedMaximumRepeatsProperty(FRenderingContext rc) : base(rc)
        {

        }
        public bool isForced()
        {
            return force_;
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            if ("no-limit".Equals(s))
            {
                base.setSpecified(rc, "200000");
                return;
            }
            base.setSpecified(rc, s);
        }
    }
}
