/*
 * Holds the shared layout logic for block-level formatting objects, which subclasses complete by
 * supplying how children are positioned, split and expanded. Before splitting, the split tests
 * check whether the block fits, whether keep-together, widows or orphans forbid a break, and then
 * whether each child down the page or across it can itself be split. getPartialSolutions and
 * positionChildBlocks push this node on the AreaStack around the subclass call and pop it
 * afterwards. split lets the subclass build the leading part, recomputes both heights and then
 * drops the border on the cut edge of each part. Lengths are integers in thousandths of a point,
 * as the warning divides space_before by 1000 to report points.
 */
using System;
using System.Collections;
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.columnwidthcalcs;
using ibex4.utils.helpers;

namespace ibex4.formattingobjects;

	/**
	 * A block or block container formatting object.
	 *
	 */
	abstract internal class BlockLevelNode : BlockOrInlineLevelNode, IAnObjectWithBorders, AnObjectWhichCanBeSplit, IFormattedLineOrBlock
	{
        /// <summary>
        /// Shared by every block: when true, space-before is counted as used space in the fit tests
        /// of getCanBeSplit and getCanBeSplit_VerticalContent.
        /// </summary>
        internal static bool add_space_before_when_fitting = true;
        /// <summary>
        /// Shared by every block: when true, space-after is added to used space in the same fit
        /// tests as the space-before flag.
        /// </summary>
        internal static bool add_space_after_when_fitting = true;
        public int ExpansionOfCellForSpanningMultipleRows;
        /// <summary>
        /// Records how much ExpandInRowBPDTo grew the block to reach the row height; it is zero
        /// until that method enlarges the block.
        /// </summary>
        public int ExpansionOfSmallContentToRowHeight;
        /// <summary>
        /// Set through setStartsNewColumn and read back by startsNewColumn; nothing else in this
        /// class changes it.
        /// </summary>
        private bool _startsNewColumn = false;
        /// <summary>
        /// Guard so that applyAnyRelativePositioning offsets the block at most once, even if
        /// post-layout alignment runs again.
        /// </summary>
        bool _relativePosnApplied;

        public abstract object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit();

        public abstract void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc);

        /// <summary>
        /// Subclasses build and return the leading part here, or null when no split is needed;
        /// split then marks this node as the tail and fixes borders.
        /// </summary>
        public abstract BlockLevelNode splitImpl(FRenderingContext rc, AreaStack stack, FORegion region, FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number);

        public BlockLevelNode(FRenderingContext rc) : base(rc)
        {
        }

        /// <summary>
        /// Builds the property set from the parsed XML attributes, so property lookups through
        /// get() work only after this constructor has run.
        /// </summary>
        public BlockLevelNode(FRenderingContext rc, ibex4.xml.XMLContext context, ibex4.collections.ExtendedMap<string,string> attrs) : base(rc)
        {
            createProperties(context, attrs);
        }

        public override object Clone()
        {
            return (BlockLevelNode)base.Clone();
        }

        /// <summary>
        /// Removes the two margins named by the attribute ids from an available length, e.g. 100000
        /// with start 10000 and end 5000 gives 85000; negative results are returned unchanged.
        /// </summary>
        protected int subtractStartAndEnd(int mps, short startAttrId, short endAttrId)
        {
            int start_margin = get(startAttrId).getMps(this);
            int end_margin = get(endAttrId).getMps(this);
            mps -= start_margin;
            mps -= end_margin;
            return mps;
        }

        /// <summary>
        /// Sums the start border with its padding, the end padding and the end border width, giving
        /// the total inline space used around the content.
        /// </summary>
        public int getBordersAndPaddingInlineProgressionDimension()
        {
            int start = getBorderAndPaddingStart();
            int end = getPaddingEnd();
            return start + getBorderWidthEnd() + end;
        }

        protected int amountOfBlockPDPadding()
        {
            return getPaddingBefore() + getPaddingAfter();
        }

        /// <summary>
        /// Walks up the parent chain to the nearest flow or static-content ancestor and throws an
        /// IbexException if the root is reached without finding one.
        /// </summary>
        public AbstractFlowOrStaticContent getContainingFlowOrStaticContent()
        {
            ObjectWithAttributes parent = getParent();
            while (parent != null && !(parent is AbstractFlowOrStaticContent))
            {
                parent = parent.getParent();
            }
            if (parent == null)
            {
                throw new IbexException("Cannot locate parent flow of block");
            }
            return (AbstractFlowOrStaticContent)parent;
        }

        /// <summary>
        /// Same walk as getContainingFlowOrStaticContent, but it accepts only an FOFlow, so a block
        /// inside static content makes it throw.
        /// </summary>
        public FOFlow getContainingFlow()
        {
            ObjectWithAttributes parent = getParent();
            while (parent != null && !(parent is FOFlow))
            {
                parent = parent.getParent();
            }
            if (parent == null)
            {
                throw new IbexException("Cannot locate parent flow of block");
            }
            return (FOFlow)parent;
        }

        public int expandContentWidthToGetBlockWidth(int contentWidth)
        {
            return contentWidth + getBorderAndPaddingInline();
        }

        public override string getDescriptionForErrorMessages()
        {
            return "block";
        }

        /// <summary>
        /// Space-before never counts as too big at the top of a page, since moving to a new page
        /// would not give more room; elsewhere it is too big when it exceeds the remaining length.
        /// </summary>
        bool getSpaceBeforeIsTooBig(GetAreaContext context)
        {
            if (space_before > context.getMps() && !context.getAtTopOfPage())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the padding already stored in the context, which callers set to the
        /// block-direction borders and padding, against the remaining length, with the same
        /// top-of-page exemption.
        /// </summary>
        bool getPaddingIsTooBig(GetAreaContext context)
        {
            if (context.padding > context.getMps() && !context.getAtTopOfPage())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when a keep-together rule applies, the block is not at the top of a page and
        /// its full height is larger than the space left for its content, so deferring it to the
        /// next page might help.
        /// </summary>
        bool getKeepTogetherAndNotAtTopOfPage(FRenderingContext rc, GetAreaContext context, GetAreaContext childContext)
        {
            if (getKeepTogetherInPageOrColumn(rc, childContext.getMps()) && !context.getAtTopOfPage())
            {
                if (allocation_block_progression_dimension > childContext.getMps())
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool getWidowsAndOrphansPreventSplit(int widows, int orphans)
        {
            return false;
        }

        protected virtual IEnumerable getChildrenDownPageForSplitting()
        {
            return null;
        }

        protected virtual int getSizeOfHeader()
        {
            return 0;
        }

        protected virtual int getSizeOfTrailer()
        {
            return 0;
        }

        /// <summary>
        /// Works on a copy of the context, so the padding written into it never reaches the caller.
        /// A block that fits whole also answers true, e.g. height 40000 plus 6000 before and 6000
        /// after is 52000, which is less than 60000 remaining. Otherwise it rejects the split when
        /// space, padding, keep-together or widows and orphans forbid it, or no content room is
        /// left. Then it delegates by layout direction.
        /// </summary>
        public bool getCanBeSplit(FRenderingContext rc, GetAreaContext inputContext)
        {
            GetAreaContext context = new GetAreaContext(inputContext);
            if (getSpaceBeforeIsTooBig(context))
            {
                return false;
            }
            context.padding = getBordersAndPaddingBlockProgressionDimension();
            if (getPaddingIsTooBig(context))
            {
                return false;
            }
            int estimated_used_space = allocation_block_progression_dimension;
            if (add_space_before_when_fitting)
            {
                estimated_used_space += space_before;
            }
            if (add_space_after_when_fitting)
            {
                estimated_used_space += space_after;
            }
            if (estimated_used_space < context.getMps())
            {
                return true;
            }

            // The child context shrinks to the content space, and again by any repeated header and
            // trailer, so the split tests see only the room left for body content.
            GetAreaContext childContext = new GetAreaContext(context);
            childContext.setChildContextMPSFromParentContext(context, this);
            childContext.reduceMpsBy(getSizeOfHeader());
            childContext.reduceMpsBy(getSizeOfTrailer());

            if (getKeepTogetherAndNotAtTopOfPage(rc, context, childContext))
            {
                return false;
            }
            int available;
            int orphans = getOrphans();
            int widows = getWidows();
            if (getWidowsAndOrphansPreventSplit(widows, orphans))
            {
                return false;
            }
            available = childContext.getMps();
            if (available <= 0)
            {
                return false;
            }
            if (getHasMoreThanOneBlockHorizontally())
            {
                return getCanBeSplit_HorizontalContent(rc, childContext, available);
            }
            return getCanBeSplit_VerticalContent(rc, childContext, available);
        }

        protected virtual bool getCanBeSplit_WidowsOrphans(FRenderingContext rc, GetAreaContext childContext)
        {
            return true;
        }

        /// <summary>
        /// First sums the first child and then each following child that keeps with the next,
        /// stopping at the first that does not; e.g. A 10000, B 8000 with keep-with-next and C 5000
        /// without gives 18000. If that run is smaller than available the split can go after it.
        /// Otherwise every child must be splittable, and a child that does not implement
        /// AnObjectWhichCanBeSplit answers false.
        /// </summary>
        public bool getCanBeSplit_VerticalContent(FRenderingContext rc, GetAreaContext childContext, int available)
        {
            if (!getCanBeSplit_WidowsOrphans(rc, childContext))
            {
                return false;
            }
            IEnumerable children = getChildrenDownPageForSplitting();
            if (children == null)
            {
                return false;
            }
            // A fresh enumerator is taken only to test for emptiness, so a block with no children
            // down the page cannot be split.
            if (!children.GetEnumerator().MoveNext())
            {
                return false;
            }
            int used_space = 0;
            bool first = true;
            foreach (ObjectWithAttributes ch in children)
            {
                int bpd = ch.allocation_block_progression_dimension;
                if (add_space_before_when_fitting)
                {
                    bpd += ch.space_before;
                }
                if (add_space_after_when_fitting)
                {
                    bpd += ch.space_after;
                }
                if (first)
                {
                    used_space += bpd;
                    first = false;
                }
                else
                {
                    if (!ch.getHasKeepWithNextWithinPageOrColumn())
                    {
                        break;
                    }
                    used_space += bpd;
                }
            }
            if (used_space < available)
            {
                return true;
            }
            IEnumerable specified_children = getChildrenDownPageForSplitting();
            if (specified_children == null)
            {
                return false;
            }
            foreach (ObjectWithAttributes o in specified_children)
            {
                if (o is AnObjectWhichCanBeSplit)
                {
                    if ((o as AnObjectWhichCanBeSplit).getCanBeSplit(rc, childContext))
                    {
                        continue;
                    }
                    return false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires this object to implement IHorizontalChildren, because the cast fails otherwise.
        /// No children means true, and otherwise every child side by side must be splittable, since
        /// a break must cut all columns at once.
        /// </summary>
        public bool getCanBeSplit_HorizontalContent(FRenderingContext rc, GetAreaContext childContext, int available)
        {
            ExtendedList<object> children = ((IHorizontalChildren)this).getHorizontalChildren();
            if (children == null || children.Count == 0)
            {
                return true;
            }
            foreach (ObjectWithAttributes o in children)
            {
                if (o is AnObjectWhichCanBeSplit)
                {
                    if ((o as AnObjectWhichCanBeSplit).getCanBeSplit(rc, childContext))
                    {
                        continue;
                    }
                    return false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the bottom border of the leading part unless the retain-after-border-on-split
        /// setting keeps it.
        /// </summary>
        public void SuppressBottomBorderOfLeadingPartIfNoRetained()
        {
            if (!GetRetainAfterBorderOnSplit())
            {
                setBorder(EBorderSide.Bottom, EBorderStyle.None);
            }
        }

        /// <summary>
        /// Removes the top border of this trailing part unless the retain-before-border-on-split
        /// setting keeps it.
        /// </summary>
        public void SuppressTopBorderOfTrailingPart()
        {
            if (!getRetainBeforeBorderOnSplit())
            {
                setBorder(EBorderSide.Top, EBorderStyle.None);
            }
        }

        /// <summary>
        /// Copies the source's parent, direction, area fields, attributes, borders, XML location
        /// and loaded flag into this head part. Floats and markers are moved rather than shared:
        /// the source's float list is taken over and then cleared, so only one part owns them.
        /// </summary>
        virtual public void InitialiseHead(ObjectWithAttributes source)
        {
            if (source != null)
            {
                setParent(source.getParent());
            }
            traits_rtl = source.traits_rtl;
            setAreaFieldsAndColorsFrom(source, false, true);
            appendAttributesFrom(source);
            start_encroachment = 0;
            invalidateIndentCaches();
            setBordersToCloneOf(source);
            _location_line = source.getXMLLocationLine();
            _location_pos = source.getXMLLocationPos();
            setCompletelyLoaded(source.getCompletelyLoaded());
            if (source._floats_contained_in_this_ref_area != null)
            {
                _floats_contained_in_this_ref_area = source._floats_contained_in_this_ref_area;
                source._floats_contained_in_this_ref_area = null;
            }
            moveMarkersFrom(source);
        }

        protected void applyAnyRelativePositioning()
        {
            if (_relativePosnApplied)
            {
                return;
            }

            // Only a relative-position value of "relative" moves the block; auto or any other
            // value leaves it where layout placed it.
            Property posn = get(Ids.RELATIVE_POSITION);
            if (posn.getIsAuto(this))
            {
                return;
            }
            string posnAsString = posn.getString(this);
            if (!("relative".Equals(posnAsString)))
            {
                return;
            }

            Property left = get(Ids.LEFT);
            Property top = get(Ids.TOP);
            Property right = get(Ids.RIGHT);
            Property bottom = get(Ids.BOTTOM);

            // Left wins over right and top over bottom; right and bottom are negated, e.g. left
            // auto with right 5000 shifts the block by -5000 horizontally.
            int xAmount = 0;
            int yAmount = 0;
            if (!left.getIsAuto(this))
            {
                xAmount = left.getMps(this);
            }
            else if (!right.getIsAuto(this))
            {
                xAmount = -right.getMps(this);
            }

            if (!top.getIsAuto(this))
            {
                yAmount = top.getMps(this);
            }
            else if (!bottom.getIsAuto(this))
            {
                yAmount = -bottom.getMps(this);
            }

            offsetObject(xAmount, yAmount);

            _relativePosnApplied = true;
        }

        /**
	     * Position child elements for block stacking direction
	     *
	     */
        virtual public bool positionChildElementsImpl(FRenderingContext rc, AreaStack stack, int bpd_limit, bool discardOverflow, Spacing spacing, int current_column_number_zerobased)
        {
            /// to be implemented in the overriding class
            return true;
        }

        /// <summary>
        /// Adds the inline borders and padding to the specified width and widens the block only if
        /// it is currently narrower. The new width is capped by getMaxWidthFitsWithinParentWidth,
        /// and the content width is then the new width minus borders and padding.
        /// </summary>
        void setInlineProgressionDimensionIfSpecified_Optimum(bool is_absolutely_positioned, Property opt_prop)
        {
            int specified_width = opt_prop.getMps(this);
            specified_width += getBorderAndPaddingInline();
            if (allocation_ipd < specified_width)
            {
                specified_width = getMaxWidthFitsWithinParentWidth(is_absolutely_positioned, specified_width);
                allocation_ipd = specified_width;
                content_ipd = allocation_ipd - getTotalBordersAndPaddingInlineDirection();
            }
        }

        void setInlineProgressionDimensionIfSpecified_Minimum(bool is_absolutely_positioned, Property opt_prop)
        {
            int specified_width = opt_prop.getMps(this);
            specified_width += getBorderAndPaddingInline();
            if (allocation_ipd < specified_width)
            {
                specified_width = getMaxWidthFitsWithinParentWidth(is_absolutely_positioned, specified_width);
                allocation_ipd = specified_width;
                content_ipd = allocation_ipd - getTotalBordersAndPaddingInlineDirection();
            }
        }

        /// <summary>
        /// Acts only when inline-progression-dimension is set on this element itself rather than
        /// inherited. The optimum is tried first and the minimum only when optimum is auto, e.g.
        /// optimum 100000 with 4000 of borders and padding asks for 104000. Neither ever narrows
        /// the block.
        /// </summary>
        protected void setInlineProgressionDimensionIfSpecified()
        {
            bool is_absolutely_positioned = getIsAbsolutelyPositioned();
            if (!GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION))
            {
                return;
            }
            Property ipd_prop = get(Ids.INLINE_PROGRESSION_DIMENSION);
            Property optimum = ipd_prop.@get(Ids.OPTIMUM);
            if (!optimum.getIsAuto(this))
            {
                setInlineProgressionDimensionIfSpecified_Optimum(is_absolutely_positioned, optimum);
                return;
            }
            Property minimum = ipd_prop.@get(Ids.MINIMUM);
            if (!minimum.getIsAuto(this))
            {
                setInlineProgressionDimensionIfSpecified_Minimum(is_absolutely_positioned, minimum);
                return;
            }
        }

        virtual public void setSpaceAfterOnLastChild(FRenderingContext rc, int requestedSpaceAfter)
        {
            /// to be implemented in the overriding classes
        }

        virtual public void getLengthOfLongestLineForTableAutoFormat(MinContent mc)
        {
        }

        virtual public void updateAfterAttributesSet()
        {
        }

        public void setStartsNewColumn(bool starts)
        {
            _startsNewColumn = starts;
        }

        public bool startsNewColumn()
        {
            return _startsNewColumn;
        }

        virtual public void GetPartialSolutionsImpl(FRenderingContext rc, AreaStack stack,
                                            FSolution sol, GetAreaContext context, int current_column_number)
        {
            throw new IbexException("getPartialSolutionsImpl() not implemented for " + GetType().Name);
        }

        /// <summary>
        /// Sets padding on the caller's own context, unlike getCanBeSplit. The search is skipped
        /// when space, padding or keep-together rule the block out, and clipping contexts ignore
        /// keep-together. A NormalFlowReferenceArea is not pushed on the stack, so it is never seen
        /// as an ancestor by its children.
        /// </summary>
        public void getPartialSolutions(FRenderingContext rc, AreaStack stack, FSolution sol, GetAreaContext context, int current_column_number)
        {
            if (getSpaceBeforeIsTooBig(context))
            {
                return;
            }

            context.padding = getBordersAndPaddingBlockProgressionDimension();
            if (getPaddingIsTooBig(context))
            {
                return;
            }

            GetAreaContext childContext = new GetAreaContext(context);
            childContext.setChildContextMPSFromParentContext(context, this);

            // When we get here, we know that there is room for this element below in the page (because of the test in the caller),
            // so if it has any keep-together value, and it has some height, mark it as not keepable.
            if (!context.clipping && getKeepTogetherAndNotAtTopOfPage(rc, context, childContext))
            {
                return;
            }
            bool doStack = !(this is NormalFlowReferenceArea);
            if (doStack)
            {
                stack.push(this);
            }
            GetPartialSolutionsImpl(rc, stack, sol, childContext, current_column_number);
            if (doStack)
            {
                stack.pop();
            }

            // If no solution was found at the top of the page only because of space-before, the
            // block logs a warning, sets space_before to zero for good and runs the search once
            // more with the child context marked as top of page.
            if (sol.getSubSolutionCount() == 0)
            {
                if (context.getAtTopOfPage() && space_before > 0)
                {
                    Logger.getLogger().warning(getDescriptionForErrorMessages() + " at " + getXMLLocation() + " with space before = " + (space_before / 1000) + "pts is too big to fit on page, reducing space before to 0");
                    childContext.setAtTopOfPage(true);
                    space_before = 0;
                    if (doStack)
                    {
                        stack.push(this);
                    }
                    GetPartialSolutionsImpl(rc, stack, sol, childContext, current_column_number);
                    if (doStack)
                    {
                        stack.pop();
                    }
                }
            }
        }

        /**
         * Split this object
         * @return The leading part, which the caller keeps where it was placed, or null if no split
         * is necessary; this object keeps the rest and becomes the trailing part
         */
        public BlockLevelNode split(FRenderingContext rc,
                                            AreaStack stack, FORegion region, FSolution best, ExtendedList<object> unpositionedBlocks, int current_column_number)
        {
            // splitImpl builds the leading part, returned here as tail, and this node, which keeps
            // the rest, is marked as the tail. Both sizes are recalculated before borders are
            // dropped, so each part measures its own content.
            BlockLevelNode tail;
            getHasBeenSplit();
            // The subclass cuts the block first; this node is marked as the tail even when no
            // leading part is returned.
            tail = splitImpl(rc, stack, region, best, unpositionedBlocks, current_column_number);
            setPart(EPart.tail);

            if (tail != null)
            {
                // Both parts recompute their heights before their borders change, so each height
                // reflects only its own share of the content.
                tail.recalculateOwnBlockProgressionDimension(rc);
                recalculateOwnBlockProgressionDimension(rc);
                tail.SuppressBottomBorderOfLeadingPartIfNoRetained();
                SuppressTopBorderOfTrailingPart();
            }
            return tail;
        }

        /// <summary>
        /// Resets the running child height to zero and clears the floats recorded for this
        /// reference area, so repeated layout passes start fresh. Pushing this node around the call
        /// lets children find their ancestors on the stack.
        /// </summary>
        public bool positionChildBlocks(FRenderingContext rc, AreaStack stack, int bpd_limit, bool discardOverflow, Spacing spacing, int current_column_number_zerobased)
        {
            /// This function calls the overriden function positionChildElementsImpl
            stack.push(this);
            clearFloatsContainedInThisReferenceArea();
            cumulative_block_progression_dimension = 0;
            bool result = positionChildElementsImpl(rc, stack, bpd_limit, discardOverflow, spacing, current_column_number_zerobased);
            stack.pop();
            return result;
        }

        /// <summary>
        /// Does nothing when the block has its own block-progression-dimension and never shrinks.
        /// E.g. a row height of 30000 and block height of 20000 grows the block and its content by
        /// 10000 and records that amount.
        /// </summary>
        public void ExpandInRowBPDTo(int minHeight_Mps)
        {
            if (getHasBPDProperty())
            {
                return;
            }

            int change = minHeight_Mps - allocation_block_progression_dimension;
            if (change > 0)
            {
                ExpansionOfSmallContentToRowHeight = change;
                allocation_block_progression_dimension += change;
                content_block_progression_dimension += change;
            }
        }

        /**
         * Override this function to calculate a block's size by working out its
         * available space from its 'span' attribute. 
         */
        public override bool getCanCalculateOwnWidthFromSpan()
        {
            // "all" and "none" both count as not spanning, and any other value counts only if
            // IntHelper turns it into a non-zero number, e.g. "2".
            if (!GetHasPropertyNotInherited(Ids.SPAN))
            {
                return false;
            }
            string span = get(Ids.SPAN).getSpecifiedWithUnits();
            if ("all".Equals(span))
            {
                return false;
            }
            if ("none".Equals(span))
            {
                return false;
            }
            int spanInt = IntHelper.intFromString(span);
            if (spanInt != 0)
            {
                return true;
            }
            return false;
        }

        /**
         * Override this function to calculate a block's size by working out its
         * available space from its 'span' attribute. Returns 0 if the attribute is
         * absent.
         */
        public override int getOwnWidthFromSpan(int current_column_number_zerobased, AreaStack stack)
        {
            // Asks the region on the stack for the width covered by span columns starting at the
            // given zero-based column, and returns 0 when the stack has no region.
            if (!GetHasPropertyNotInherited(Ids.SPAN))
            {
                return 0;
            }
            string span = get(Ids.SPAN).getSpecifiedWithUnits();
            int spanInt = IntHelper.intFromString(span);
            FORegion rep = stack.getRegion();
            if (rep != null)
            {
                int spannedWidth = rep.getSpannedWidth(current_column_number_zerobased, spanInt);
                return spannedWidth;
            }
            return 0;
        }
    }
