/*
 * Replaces page-height auto with the context's PageHeight setting before length-percentage
 * parsing. Without a context, auto is passed on as written.
 */
using ibex4.renderer;
namespace ibex4.properties.bases
{
    abstract class HandCodedPageHeightProperty : LengthPercentage
    {
        public HandCodedPageHeightProperty(FRenderingContext rc) : base(rc)
        {

        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            if ("auto".Equals(s) && rc != null)
            {
                s = rc.Settings.PageHeight;
            }

            base.setSpecified(rc, s);
        }
    }
}
