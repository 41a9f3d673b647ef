using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.properties;
using ibex4.properties.compound;
using ibex4.properties.generated;
using System;

namespace ibex4.utils
{
    // because attributes are used at parse time, whether blocks and inlines
    // 'have space' after and before is found by checking HasProperty.
    internal class SpaceSpecifier : ICloneable
    {
        private ObjectWithAttributes _parent;

        private RangeSpecifier _range = new RangeSpecifier();
        private int _width;

        private string _precendenceToken;
        private int _precedenceValue;
        private bool _retain;

        /// <summary>
        /// Set by populateFromBlock when the block itself holds the relative or the absolute space
        /// property.
        /// </summary>
        public bool space_attributes_exist = false;

        /// <summary>
        /// Adds the ranges only; precedence and retain of this object stay as they were.
        /// </summary>
        public SpaceSpecifier add(SpaceSpecifier rhs)
        {
            _range.add(rhs.getRange());
            return this;
        }

        public RangeSpecifier getRange()
        {
            return _range;
        }

        public int getPrecedenceValue()
        {
            return _precedenceValue;
        }

        public object Clone()
        {
            // The copy is shallow, so the clone shares _range. Changing the range through one
            // changes the other.
            return MemberwiseClone(); // allows full inheritance
        }

        /**
         * use this to create a new Space Specifier from the block AFTER the argument
         */
        public static SpaceSpecifier fromAfter(BlockLevelNode block)
        {
            SpaceSpecifier s = new SpaceSpecifier();
            s.populateFromSpaceAfter(block);
            // Set after populating; populateFromSpaceAfter does not read _parent.
            s._parent = block; // so we can retrieve context info relating to reference areas etc

            // A non-zero value of the absolute after-property overrides the populated range and
            // marks the space as retained.
            int mps = block.get(Ids.MARGIN_BOTTOM).getMps(block);
            if (mps != 0)
            {
                s.getRange().set(mps, mps, mps);
                s._retain = true; // flag the mps as being more important in the discard stakes
            }

            return s;
        }

        /**
         * Use this to create a new Space Specifier from the block BEFORE the argument
         */
        public static SpaceSpecifier fromBefore(BlockLevelNode block)
        {
            SpaceSpecifier s = new SpaceSpecifier();
            s._parent = block;
            s.populateFromSpaceBefore(block);

            int mps = block.get(Ids.MARGIN_TOP).getMps(block);
            if (mps != 0)
            {
                s._range.set(mps);
                s._retain = true; // flag the spacebefore as being more important in the discard generation
            }

            // Space before content whose parent is a table cell with a non-zero border-before
            // width is kept even when otherwise discardable.
            if (!s._retain)
            {
                ObjectWithAttributes p = block.getParent();
                // if we have a non-zero border width - retain the space prior to it
                if (p != null)
                {
                    if (p is FOTableCell && ((FOTableCell)p).getBorderBeforeWidth() > 0)
                    {
                        s._retain = true;
                    }
                }
            }


            return s;
        }

        protected void setRange(RangeSpecifier s)
        {
            _range = s;
        }

        // called by the use for stacking pairs of blocks adjacent to agreed conditional space
        public void populateFromSpaceBefore(BlockOrInlineLevelNode block)
        {
            // A null block zeroes the range; the other fields keep their values.
            if (block == null)
            {
                _range.set(0, 0, 0);
                return;
            }

            // ignore 'begin' space if block has been split and we're not a leading block
            if (block.getHasBeenSplit() && !block.getIsLeadingPart())
            {
                return;
            }

            populateFromBlock(block, 85, 81);
        }

        // called by the use for stacking pairs of blocks adjacent to agreed conditional space
        public void populateFromSpaceAfter(BlockOrInlineLevelNode block)
        {
            if (block == null)
            {
                _range.set(0, 0, 0);
                return;
            }

            // ignore 'end' space if block has been split and we're not a trailing block
            if (block.getHasBeenSplit() && !block.getIsTrailingPart())
            {
                return;
            }

            populateFromBlock(block, 86, 82);
        }


        public virtual void populateFromBlock(BlockOrInlineLevelNode block, int baseId, int absoluteId)
        {
            // Kept as the base for percentage values.
            _width = block.allocation_ipd; // used as the base incase we have a percentage value

            int id = baseId; // leads to limitation in how we set properties in inlineLevelNode itself (there is no absolute space-before there)

            // is space set using the locked-in attributes
            bool absolute_prop_exists = block.GetHasPropertyNotInherited(absoluteId);
            bool relative_prop_exists = block.GetHasPropertyNotInherited(baseId);
            space_attributes_exist = relative_prop_exists | absolute_prop_exists;

            // The relative property wins when both are set; the absolute one is used only when the
            // relative one is absent.
            if (absolute_prop_exists)
            {
                if (!relative_prop_exists)
                {
                    id = absoluteId;
                }
            }

            int min = 0;
            int mid = 0;
            int max = 0;

            Property p = block.get(id);

            // A compound Space supplies separate components, precedence and retain. Anything else
            // is a single length or auto.
            if (p is Space)
            {
                min = p.get(Ids.MINIMUM).getMps(block);
                max = p.get(Ids.MAXIMUM).getMps(block);
                mid = p.get(Ids.OPTIMUM).getMps(block);
                SpacePrecedenceProperty sp = (SpacePrecedenceProperty)p.get(Ids.PRECEDENCE);
                // A forced precedence leaves _precedenceValue unchanged, and so does auto, which
                // stays 0 on a fresh instance.
                if (sp.getIsForced())
                {
                    _precendenceToken = "force";
                }
                else
                {
                    if (!sp.getIsAuto(block))
                    {
                        _precedenceValue = sp.getInteger(block); // this value has been validated on-entry
                    }
                }
                // retain
                SpaceRetainProperty srp = (SpaceRetainProperty)p.get(Ids.CONDITIONALITY);
                // An auto retain leaves _retain as it was.
                if (srp.getIsAuto(block) == false)
                {
                    _retain = srp.getSpecifiedEquals("retain");
                }
            }
            else
            {
                // space before == 'auto'
                if (p.getIsAuto(block))
                { // from section 6.8.2
                    min = 0;
                    mid = 0;
                    max = 0;
                }
                else
                {
                    mid = min = max = p.getMps(block);
                }
                // A non-compound space is always retained.
                _retain = true;
            }

            _range.set(min, mid, max);
            _range.normalise();
        }

        public virtual bool getIsForced()
        {
            return "force".Equals(_precendenceToken);
        }

        /// <summary>
        /// Discardable unless some step above marked the space as retained.
        /// </summary>
        public bool getDiscardAtTopOfReferenceArea()
        {
            return !_retain;
        }

        /// <summary>
        /// Only the optimum is lowered, with a floor of 0.
        /// </summary>
        public void subtract(int value)
        {
            _range.subtract(value);
        }
    }
}
