/*
 * A length-percentage that also accepts none, keeping it as raw text instead of warning and
 * falling back to zero.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class LengthPercentageNoneInherit : LengthPercentage
    {
        public LengthPercentageNoneInherit(FRenderingContext rc) : base(rc)
        {
        }

        public LengthPercentageNoneInherit(FRenderingContext rc, ePercentRefersTo refers) : base(rc)
        {
             setRefersTo(refers);
        }
        protected override bool getAllowNone()
        {
            return true;
        }
    }
}
