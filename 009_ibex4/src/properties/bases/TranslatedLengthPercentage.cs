/*
 * Rewrites keyword values through a map supplied by the subclass before length-percentage parsing.
 * Text that is not in the map is parsed as written, so left becomes 0% while 20% passes through
 * unchanged.
 */
using ibex4.collections;
using ibex4.renderer;
namespace ibex4.properties.bases
{
    abstract class TranslatedLengthPercentage : LengthPercentage
    {
        public TranslatedLengthPercentage(FRenderingContext rc) : base(rc)
        {
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            string k = getMap().getString(s);
            if (k != null)
            {
                base.setSpecified(rc, k);
            }
            else
            {
                base.setSpecified(rc, s);
            }
        }

        protected abstract ExtendedMap<object, object> getMap();
    }
}
