/*
 * Holds a length together with a conditionality child property. Setting a value passes the string
 * to the base Property, then resets the child to discard, so every newly set length starts out
 * discardable. get returns the child for id 291 and this object for id 292.
 */
using ibex4.constants;
using ibex4.exceptions;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.properties.compound
{
    /**
     * Compound property consisting of a length and a conditionality bit
     */
    internal abstract class LengthConditionalProperty : Property
    {
        private LengthConditionalConditionalityProperty _retain;

        public LengthConditionalProperty(FRenderingContext rc) : base(rc)
        {
            this._retain = new LengthConditionalConditionalityProperty(rc);
            _type = EPropertyType.length_conditional;
        }

        public override Property get(int id)
        {
            switch (id)
            {
                case 291: return _retain;
                case 292 /*Conditionality2Property.ID*/: return this;
            }
            // Any other id throws, with the property name and the id in the message.
            throw new IbexException("No attribute is called '" + getName() + "." + id);
        }

        public override void setSpecified(FRenderingContext rc, string s)
        {
            base.setSpecified(rc, s);
            _retain.setSpecified(rc, "discard");
        }
    }
}
