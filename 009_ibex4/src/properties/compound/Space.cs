/*
 * Models a space value made of minimum, maximum and optimum lengths plus conditionality and
 * precedence child properties. The constructor builds and initialises each child and gives the
 * three lengths the caller's percentage direction. A single specified string is copied to all
 * three lengths, and get hands out a child by numeric id. postSetSortingOfMinOptMax adjusts
 * optimum after a component has been set.
 */
using System;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.properties.compound
{
    /**
     * Compound class for space properties
     */
    internal abstract class Space : Property
    {
        /** Minimum space */
        private SpaceMinimumProperty _minimum;
        /** Maximum space */
        private SpaceMaximumProperty _maximum;
        /** Optimum space */
        private SpaceOptimumProperty _optimum;
        /** Conditionality (retain or discard) */
        private SpaceRetainProperty _conditionality;
        /** Space precedence */
        private SpacePrecedenceProperty _precedence;

        /** @param refers The direction that percentages refer to.  This varies dependent
           on where the Space is used. */
        public Space(FRenderingContext rc, ePercentRefersTo refers) : base(rc)
        {
            // Each length receives its percentage direction before initialise runs; conditionality
            // and precedence take no direction.
            this._minimum = new SpaceMinimumProperty(rc);
            this._minimum.setRefersTo(refers);
            this._minimum.initialise(rc);
            this._maximum = new SpaceMaximumProperty(rc);
            this._maximum.setRefersTo(refers);
            this._maximum.initialise(rc);
            this._optimum = new SpaceOptimumProperty(rc);
            this._optimum.setRefersTo(refers);
            this._optimum.initialise(rc);
            this._conditionality = new SpaceRetainProperty(rc);
            this._conditionality.initialise(rc);
            this._precedence = new SpacePrecedenceProperty(rc);
            this._precedence.initialise(rc);
        }

        /** @return the minmimum space */
        public Property getMimimum()
        {
            return _minimum;
        }
        /** @return the maximum space
        */
        public Property getMaximum()
        {
            return _maximum;
        }
        /** @return the optimum space
        */
        public Property getOptimum()
        {
            return _optimum;
        }


        public override Property get(int id)
        {
            switch (id)
            {
                case 288:
                    return _minimum;
                case 289:
                    return _maximum;
                case 290:
                    return _optimum;
                case 291:
                    return _conditionality;
                case 191:
                    return _precedence;
            }
            // Ids not listed above throw, with the id in the message.
            throw new IbexException("No such attribute '" + id + "'");
        }

        public override void setSpecified(FRenderingContext rc, string s)
        {
            // One string sets the compound itself and the three lengths alike, for example 6pt
            // gives a minimum, maximum and optimum of 6pt; conditionality and precedence keep
            // their initialised values.
            base.setSpecified(rc, s);
            _minimum.setSpecified(rc, s);
            _maximum.setSpecified(rc, s);
            _optimum.setSpecified(rc, s);
        }

        public override void postSetSortingOfMinOptMax(FRenderingContext rc, Property wasJustSet)
        {
            // Any exception raised while reading or setting the children is caught and dropped, so
            // this method never throws to its caller.
            try
            {
                _minimum.getString(null);

                String opt = _optimum.getString(null);

                String max = _maximum.getString(null);
                // Optimum changes only when maximum was the component just set, optimum reads 0
                // and maximum starts with a minus sign. With max -3pt and opt 0, optimum becomes
                // -3pt, so it no longer sits above the negative maximum.
                if ((wasJustSet != _optimum) && (wasJustSet == _maximum) && "0".Equals(opt) && (max != null) && max.StartsWith("-"))
                {
                    _optimum.setSpecified(rc, max);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
