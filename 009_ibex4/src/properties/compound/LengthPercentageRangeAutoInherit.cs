/*
 * A length-percentage range whose minimum, optimum and maximum are separate properties that share
 * one percentage reference. The constructors create the three components, set their reference and
 * initialise them. The second constructor also flags them as parts of a block-progression
 * dimension, which turns on the ancestor-based auto test in LengthPercentageAutoInherit.
 * setSpecified writes one value to all three and keeps the raw text, and get(id) returns a single
 * component.
 */
using ibex4.renderer;
using ibex4.exceptions;
using ibex4.properties.generated;
using ibex4.constants;
namespace ibex4.properties.compound
{
    abstract class LengthPercentageRangeAutoInherit : ibex4.properties.bases.LengthPercentageAutoInherit
    {
        private RangeMaximumProperty _maximum;
        private RangeOptimumProperty _optimum;
        private RangeMinimumProperty _minimum;
        public LengthPercentageRangeAutoInherit(FRenderingContext rc, ePercentRefersTo percent_refers_to) : base(rc, percent_refers_to)
        {
            _maximum = new RangeMaximumProperty(rc);
            _maximum.setRefersTo(percent_refers_to);
            _optimum = new RangeOptimumProperty(rc);
            _optimum.setRefersTo(percent_refers_to);
            _minimum = new RangeMinimumProperty(rc);
            _minimum.setRefersTo(percent_refers_to);
            _maximum.initialise(rc);
            _minimum.initialise(rc);
            _optimum.initialise(rc);
            
        }


        /// <summary>
        /// Same as the first constructor, except that each component is flagged as part of a
        /// block-progression dimension before initialise runs.
        /// </summary>
        public LengthPercentageRangeAutoInherit(FRenderingContext rc, ePercentRefersTo percent_refers_to, bool base_class_is_bpd) : base(rc, percent_refers_to)
        {
            _maximum = new RangeMaximumProperty(rc);
            _maximum.setRefersTo(percent_refers_to);
            _maximum.subcomponent_of_bpd = true;
            _optimum = new RangeOptimumProperty(rc);
            _optimum.setRefersTo(percent_refers_to);
            _optimum.subcomponent_of_bpd = true;
            _minimum = new RangeMinimumProperty(rc);
            _minimum.setRefersTo(percent_refers_to);
            _minimum.subcomponent_of_bpd = true;
            _maximum.initialise(rc);
            _minimum.initialise(rc);
            _optimum.initialise(rc);
            
        }
        public override Property get(int id)
        {
            switch (id)
            {
                case (Ids.MINIMUM):
                    return _minimum;
                case (Ids.MAXIMUM):
                    return _maximum;
                case (Ids.OPTIMUM):
                    return _optimum;
                default:
                    // Any other id throws.
                    throw new IbexException("No attribute is called '" + getName() + "." + id);
            }
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            // Each component parses the same text, so a value of 50% leaves all three holding that
            // percentage.
            _maximum.setSpecified(rc, s);
            _minimum.setSpecified(rc, s);
            _optimum.setSpecified(rc, s);
            // The compound keeps the raw text directly, while its components hold the parsed
            // values.
            _specified = s;
        }
    }
}
