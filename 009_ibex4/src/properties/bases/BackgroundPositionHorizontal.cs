/*
 * Maps the horizontal background-position words left, center and right to 0%, 50% and 100%. The
 * translating base class looks each value up in this one static map and parses the percentage it
 * finds.
 */
using ibex4.renderer;
using ibex4.collections;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class BackgroundPositionHorizontal : TranslatedLengthPercentage
    {
        private static ExtendedMap<object, object> _word_to_percentage_map;
        static BackgroundPositionHorizontal()
        {
            _word_to_percentage_map = new ExtendedMap<object, object>();
            _word_to_percentage_map["left"] = "0%";
            _word_to_percentage_map["center"] = "50%";
            _word_to_percentage_map["right"] = "100%";
        }
        public BackgroundPositionHorizontal(FRenderingContext rc) : base(rc)
        {
        }
        /// <summary>
        /// This constructor also sets what the percentages refer to.
        /// </summary>
        public BackgroundPositionHorizontal(FRenderingContext rc, ePercentRefersTo refers) : base(rc)
        {
             setRefersTo(refers);
        }

        protected override ExtendedMap<object, object> getMap()
        {
            return _word_to_percentage_map;
        }

    }
}
