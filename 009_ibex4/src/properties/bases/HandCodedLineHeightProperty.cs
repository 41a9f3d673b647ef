/*
 * Parses line-height. normal sets minimum, optimum and maximum to the context's LineHeightNormal
 * setting, and any other value goes to the space parser.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class HandCodedLineHeightProperty : ibex4.properties.compound.Space
    {
        public HandCodedLineHeightProperty(FRenderingContext rc, ePercentRefersTo refers) : base(rc, refers)
        {
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            setSpecifiedInBaseOnly(s);
            if ("normal".Equals(s))
            {
                Property opt = getOptimum();
                // Without a context, normal is recorded only as raw text.
                if (rc != null)
                {
                    opt.setSpecified(rc, rc.Settings.LineHeightNormal);
                    getMaximum().setSpecified(rc, rc.Settings.LineHeightNormal);
                    getMimimum().setSpecified(rc, rc.Settings.LineHeightNormal);
                }
            }
            else
            {
                // A unitless number such as 1.2 or .5 matches and becomes 1.2em or .5em. This
                // branch dereferences rc, so it needs a context.
                if (rc.getRegexWrapperFactory().make("^(-?\\d+(\\.\\d*)?|\\.\\d+)$").getIsMatch(s))
                {
                    s += "em";
                }
                base.setSpecified(rc, s);
            }
        }
    }
}
