/*
 * Holds a border width together with a conditionality child property. Before parsing, the keywords
 * thin, medium and thick become 1pt, 2pt and 3pt. The conditionality child is reached through get
 * and read back through getRetain.
 */
using System;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.properties;
using ibex4.properties.bases;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.properties.compound
{
    /**
     * Compound property consisting of a Border width and a conditionality bit
     */
    internal abstract class BorderWidthLengthConditionalProperty : Property
    {
        private LengthConditionalConditionalityProperty _retain;
        public BorderWidthLengthConditionalProperty(FRenderingContext rc) : base(rc)
        {
            this._retain = new LengthConditionalConditionalityProperty(rc);
            _type = EPropertyType.border_width_length_conditional;
        }

        public bool getRetain()
        {
            // True only when the conditionality child's specified value is the string retain; any
            // other or unset value gives false.
            return _retain.getSpecifiedEquals("retain");
        }

        public override Property get(int id)
        {
            switch (id)
            {
                // Id 291 returns the conditionality child and 292 returns this object; every other
                // id throws, naming the property and the id.
                case 291:
                    return _retain;
                case 292 /*Conditionality2Property.ID*/:
                    return this;
            }
            throw new IbexException("No attribute is called '" + getName() + "." + id);
        }

        public override void setSpecified(FRenderingContext rc, string s)
        {
            // The keyword mapping happens only with a non-null context; with a null rc the keyword
            // goes to the length parser unchanged.
            if ("thin".Equals(s))
            {
                if (rc != null)
                {
                    s = "1pt";
                }
            }
            else if ("medium".Equals(s))
            {
                if (rc != null)
                {
                    s = "2pt";
                }
            }
            else if ("thick".Equals(s))
            {
                if (rc != null)
                {
                    s = "3pt";
                }
            }

            // A value that parses as a length returns here, so _retain keeps whatever it held
            // before; only a value that fails to parse resets it to discard.
            if (LengthPercentage.setIfLength(this, s))
                return;
            _retain.setSpecified(rc, "discard");
        }

    }

}
