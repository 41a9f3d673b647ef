using System;
using ibex4.collections;
using ibex4.constants;
using ibex4.logging;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects
{
    /**
     * The superclass for any {@link FormattingObject formatting object} that can
     * directly contain block children. Block Level Nodes include the following
     * formatting objects:
     * <ul type="disc">
     * <li>Nested Fo</li>
     * <li>{@link FOBlock block}</li>
     * <li>{@link FOBlockContainer block-container}</li>
     * <li>{@link FOTable table}</li>
     * </ul>
     */
    abstract internal class BlockOrInlineLevelNode : FormattingObject
    {
        /// <summary>
        /// Set by the parent when ordering children; whitespace handling reads these flags.
        /// </summary>
        private bool _is_last_child = false;
        private bool _is_first_child = false;

        public BlockOrInlineLevelNode(FRenderingContext rc) : base(rc)
        {
        }

        public override object Clone()
        {
            return (BlockOrInlineLevelNode)base.Clone();
        }

        /**
         * Hook to let objects do some housekeeping that necessitates changes to their fields etc.
         * Called when the invariable tree is about to be constructed, so there should be no
         * property lookups.
         */
        virtual public void PreProcessBeforeCalculatingIndents(FRenderingContext rc)
        {
        }

        /**
         * Sets/unsets this node as the last child of its parent
         * @param last True iff this object is the last child of its parent
         */
        public void setIsLastChild(bool last)
        {
            _is_last_child = last;
        }

        /**
         * Marks this node as the first child of its parent. This allows whitespace handling
         * on this node to either remove or retain whitespace as necessary.
         * @param first True iff this object is the first child of its parent
         */
        public void setIsFirstChild(bool first)
        {
            _is_first_child = first;
        }

        /**
         * Returns true if this node is the last child of its parent
         * @return True if this node is the last child of its parent, else false
         */
        public bool getIsLastChild()
        {
            return _is_last_child;
        }

        /**
         * Returns true if this node is the first child of its parent
         * @return True if this node is the first child of its parent, else false
         */
        public bool getIsFirstChild()
        {
            return _is_first_child;
        }

        bool _block_p_d_limit_set = false;
        int _block_p_d_limit = 0;

        /**
         *
         * Gets the maximum possible bpd actually used by the element.
         * If block is nested within a table-cell we need to bound the
         * block bpd by the remaining main bpd available to the table in
         * the space buffer.
         *
         * This limit is passed as bpd_limit to getPartialSolutions where
         * we check to see if there is enough space to assign the element.
         *
         */
        public int getBlockProgressionDimensionLimit()
        {
            // The limit is cached once computed. Int32.MaxValue means unlimited. When height does
            // not apply, the flag is not set, so that check runs again on every call.
            if (_block_p_d_limit_set)
            {
                return _block_p_d_limit;
            }
            _block_p_d_limit = Int32.MaxValue;
            if (!getHeightPropertyAppliesToThisElement())
            {
                return _block_p_d_limit;
            }
            if (GetHasPropertyNotInherited(Ids.BLOCK_PROGRESSION_DIMENSION))
            {
                Property bpd = get(Ids.BLOCK_PROGRESSION_DIMENSION).@get(Ids.MAXIMUM);
                if (!bpd.getIsAuto(this))
                {
                    if (!getApplyTableHeightAlgorithms())
                    {
                        _block_p_d_limit = bpd.getMps(this, 0);
                    }
                }
            }
            _block_p_d_limit_set = true;
            return _block_p_d_limit;
        }

        public bool getDiscardOverflow(FRenderingContext rc)
        {
            // Overflow is discarded when the settings make it invisible, and an explicit hidden
            // value forces discarding either way.
            bool discardOverflow = !rc.Settings.OverflowIsVisible;
            if (GetHasPropertyNotInherited(Ids.OVERFLOW))
            {
                string overflow = @get(Ids.OVERFLOW).getString(this);
                if ("hidden".Equals(overflow))
                {
                    discardOverflow = true;
                }
            }
            return discardOverflow;
        }

        public virtual bool getMakesMarks()
        {
            return true;
        }

        protected bool checkForSpecifiedWidths(AutoData data)
        {
            BlockOrInlineLevelNode o = this;
            Property prop = null;
            if (GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION))
            {
                prop = get(Ids.INLINE_PROGRESSION_DIMENSION)
                    .get(Ids.OPTIMUM);
            }
            // Only specified absolute values are taken as being anything other than 'auto'.
            if (prop != null && !prop.getIsAuto(this))
            {
                // A cell spanning more than one column does not use its specified width for a
                // single column's auto data.
                if (o is tables.FOTableCell && (o as tables.FOTableCell).getColspan() != 1)
                {
                    return false;
                }
                data.minimum_width_specified = prop.getMps(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Traits are calculated first so the property lookups in the implementation see current
        /// values.
        /// </summary>
        public AutoData getCalculateAutoData(FRenderingContext rc, int depth)
        {
            calcTraits();
            return getCalculateAutoDataImpl(rc, depth);
        }

        virtual public AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            return null;
        }

        virtual public bool getCanCalculateOwnWidthFromColumns()
        {
            return false;
        }

        virtual public int getOwnWidthFromColumns()
        {
            return 0;
        }

        virtual public bool getCanCalculateOwnWidthFromSpan()
        {
            return false;
        }

        virtual public int getOwnWidthFromSpan(int current_column_number_zerobased, AreaStack stack)
        {
            return 0;
        }

        virtual protected bool getIsAValidChild(object possible)
        {
            return true;
        }

        public bool getHasAnyKeepAttributes()
        {
            // Only keep properties set on this node itself count; inherited ones do not.
            int[] ids = { 136, 137, 138 };
            for (int i = 0; i < ids.Length; i++)
            {
                if (GetHasPropertyNotInherited(ids[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
