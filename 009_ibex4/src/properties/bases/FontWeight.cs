/*
 * Reduces font-weight values to normal or bold through one static map. The weights 100 to 600
 * become normal and 700 to 900 become bold. Unmapped text that contains a parenthesis is passed to
 * the base class unchanged.
 */
using ibex4.collections;
using ibex4.renderer;
using ibex4.logging;
using ibex4.logical;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class FontWeight : Property
    {
        private static ExtendedMap<object, object> _map;
        static FontWeight()
        {
            _map = new ExtendedMap<object, object>();
            _map["100"] = "normal";
            _map["200"] = "normal";
            _map["300"] = "normal";
            _map["400"] = "normal";
            _map["500"] = "normal";
            _map["600"] = "normal";
            _map["700"] = "bold";
            _map["800"] = "bold";
            _map["900"] = "bold";
            _map["normal"] = "normal";
            _map["bold"] = "bold";
            // The relative keywords map to fixed values, so bolder is always bold whatever the
            // parent's weight is.
            _map["bolder"] = "bold";
            _map["lighter"] = "normal";
        }
        public FontWeight(FRenderingContext rc) : base(rc)
        {
        }
        public override Len getPercentageOf(ObjectWithAttributes container)
        {
            return getPercentageOfFontSizeOfParent(container);
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            var fw = _map.getString(s);
            if (fw == null)
            {
                // Unmapped text without a parenthesis is only logged, and the base class is not
                // called.
                if (s.IndexOf("(") > -1)
                {
                    base.setSpecified(rc, s);
                }
                else
                {
                    Logger.getLogger().warning("Cannot set font-weight to '" + s + "' using 'normal'");
                }
            }
            else
            {
                base.setSpecified(rc, fw);
            }
        }
    }
}
