/*
 * Replaces page-width auto with the context's PageWidth setting before length parsing. Without a
 * context, auto falls through to the rules of Length.
 */
using ibex4.renderer;
namespace ibex4.properties.bases
{
    abstract class HandCodedPageWidthProperty : Length
    {
        public HandCodedPageWidthProperty(FRenderingContext rc) : base(rc)
        {
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            if ("auto".Equals(s) && rc != null)
            {
                s = rc.Settings.PageWidth;
            }
            base.setSpecified(rc, s);
        }
    }
}
