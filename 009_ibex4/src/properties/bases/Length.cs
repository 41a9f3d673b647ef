/*
 * Parses plain lengths only. Unit suffixes are accepted, and auto is accepted only when a subclass
 * enables allowAuto. Anything else, including a percentage such as 50%, logs a warning and becomes
 * 0cm.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class Length : Property
    {
        public Length(FRenderingContext rc) : base(rc)
        {
        }
        protected virtual bool allowAuto()
        {
            return false;
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            if(LengthPercentage.setIfLength(this,s))
            {
                return;
            }
            if(allowAuto() && s.Equals( "auto"))
			{
			    base.setSpecified(rc,s);
				return;
			}
			else
			{
				warnBadAttribute(s, "0cm");
				set(EPropertyType.length_cm, "0");
			    return;
			}		
        }
    }
}
