/*
 * A space property that also accepts the keyword normal.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class NormalLengthSpaceInherit : LengthSpaceInherit
    {
        public NormalLengthSpaceInherit(FRenderingContext rc, ePercentRefersTo ep) : base(rc,ep)
        {
        } 
         public NormalLengthSpaceInherit(FRenderingContext rc) : base(rc,ePercentRefersTo.width)
        {
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            // normal skips the space parser and is recorded through setSpecifiedInBaseOnly. Every
            // other value is parsed as a space.
            if("normal".Equals(s))
            {
                setSpecifiedInBaseOnly(s);
            }
            else
            {
                base.setSpecified(rc,s);
            }
        }
    }
}
