/*
 * Holds a length or percentage together with a conditionality child. It tries length parsing
 * first, then percentage, then a from- expression.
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
     * Compound property consisting of a length and a conditionality bit
     */
    internal abstract class LengthPercentageConditionalProperty : Property
    {
        private LengthConditionalConditionalityProperty _retain;


        public LengthPercentageConditionalProperty(FRenderingContext rc) : base(rc)
        {
            this._retain = new LengthConditionalConditionalityProperty(rc);
            _type = EPropertyType.length_percentage_conditional;
        }

        public override Property get(int id)
        {
            switch (id)
            {
                case 291: return _retain;
                case 292 /*Conditionality2Property.ID*/: return this;
            }
            throw new IbexException("No attribute is called '" + getName() + "." + id);
        }

        public override void setSpecified(FRenderingContext rc, string s)
        {
            // The child is reset to discard before any parsing, so it reads discard whatever form
            // the value turns out to take.
            _retain.setSpecified(rc, "discard");
            if (LengthPercentage.setIfLength(this, s))
                return;
            if (LengthPercentage.setIfPercentage(this, s))
                return;
            // Strings starting with from- are stored as given by the base class, and the type
            // switches to Expression so later code treats the value as an expression rather than a
            // length.
            if (s != null && s.StartsWith("from-"))
            {
                base.setSpecified(rc, s);
                _type = EPropertyType.Expression;
                return;
            }
        }
    }
}
