/*
 * Turns baseline-shift keywords into lengths before the usual length-percentage parsing, and
 * records in _shift which kind of shift was asked for. The sub and super keywords take their
 * lengths from the rendering-context settings.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class AbstractBaselineShift : LengthPercentageInherit
    {
        private eBaselineShift _shift;
        public AbstractBaselineShift(FRenderingContext rc, ePercentRefersTo refers) : base(rc, refers)
        {
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            if ("baseline".Equals(s))
            {
                // baseline is stored as a zero point length.
                _shift = eBaselineShift.baseline;
                base.setSpecified(rc, "0pt");
                return;
            }
            else if ("sub".Equals(s))
            {
                _shift = eBaselineShift.subscript;
                // Without a rendering context, sub and super set only the shift kind, and no
                // length is stored.
                if (rc != null)
                {
                    base.setSpecified(rc, rc.Settings.BaselineShiftSub);
                }
            }
            else if ("super".Equals(s))
            {
                _shift = eBaselineShift.superscript;
                if (rc != null)
                {
                    base.setSpecified(rc, rc.Settings.BaselineShiftSuper);
                }
            }
            else
            {
                // Any other value, such as 3pt or 20%, is parsed as written and leaves _shift
                // unchanged.
                base.setSpecified(rc, s);
            }

        }
        public eBaselineShift getShift()
        {
            return _shift;
        }
    }
}
