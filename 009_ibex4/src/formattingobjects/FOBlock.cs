/*
 * Lays out an XSL-FO block: it holds a logical list of child blocks and inline nodes and, after
 * layout, a separate list of formatted lines and nested blocks built from them.
 * positionChildElementsImpl drives layout: it clears the formatted list, lets ChildPlacer fill it,
 * assigns each line an alignment situation, finishes the last line and recomputes the block's
 * height. Page splitting goes through SolutionHelper with a block-specific adaptor, guarded by
 * widows and orphans checks. When the head of the block is consumed, the matching logical children
 * are trimmed from the tree. Bidi processing rebuilds the lines in visual order and shapes Arabic
 * runs, and footnotes found in a split head are moved into that head's own list.
 */
namespace ibex4.formattingobjects
{
    internal class FOBlock : BlockLevelNode, ibex4.interfaces.IContainBlocks, ibex4.interfaces.IParentOfBlockOrInlineLevelNodeList, ibex4.interfaces.IContainFootnotes, ibex4.interfaces.ITextDestination, ibex4.interfaces.IVisitable, ibex4.interfaces.SupportsPartialSolutions, ibex4.interfaces.IPushbackInlineChild, ibex4.interfaces.IHasVerticalChildren, ibex4.interfaces.IHasChildren, System.ICloneable, ibex4.interfaces.IPDFWritable
    {
        /// <summary>
        /// Line currently being filled; the accessors read and write it, and
        /// positionChildElementsImpl resets it to null once children have been placed.
        /// </summary>
        private FFOLine _active_line;
        /// <summary>
        /// The three text-handling modes below are set only by updateAfterAttributesSet and keep
        /// their default enum values until it runs.
        /// </summary>
        private ibex4.constants.EWhitespaceTreatment _whitespace_treatment;
        private ibex4.constants.ELinefeedTreatment _linefeed_treatment;
        private ibex4.constants.EWhitespaceCollapse _collapseWhitespace;
        /// <summary>
        /// Footnotes anchored in this block; stays null until the first addFootnote, so every
        /// reader checks for null before use.
        /// </summary>
        private ExtendedList<FOFootnote> m_footnotes;

        /// <summary>
        /// Layout result: FFOLine and nested block entries in vertical order, rebuilt on every
        /// positionChildElementsImpl call and empty in a fresh clone; many methods cast entries to
        /// BlockOrInlineLevelNode or ObjectWithAttributes.
        /// </summary>
        public ExtendedList<ibex4.interfaces.IFormattedLineOrBlock> FormattedElements = new ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>();
        /// <summary>
        /// Logical content from the FO tree (blocks and inline nodes) that layout consumes;
        /// removing laid-out content trims this list from the front.
        /// </summary>
        protected ExtendedList<BlockOrInlineLevelNode> _children = new ExtendedList<BlockOrInlineLevelNode>();

        public FOBlock(ibex4.renderer.FRenderingContext rc) : base(rc) { }

        /// <summary>
        /// Splitting walks the formatted lines and blocks, not the logical children.
        /// </summary>
        protected override System.Collections.IEnumerable getChildrenDownPageForSplitting()
        {
            return getFormattedLinesAndBlocksEnumerable();
        }

        /// <summary>
        /// A footnote passed here is rejected with a severe log entry and not added; a null child
        /// is ignored, and any other child gets this block as its parent.
        /// </summary>
        public void add(BlockLevelNode child)
        {
            if (child is FOFootnote) { ibex4.logging.Logger.getLogger().severe("child of composite block is footnote and should not be (1)"); return; }
            if (child != null)
            {
                _children.push_back(child);
                child.setParent(this);
            }
        }

        public void addFootnote(FOFootnote fnote)
        {
            // The list is created lazily, and a footnote already in it is not added a second time.
            if (fnote != null)
            {
                if (m_footnotes == null) m_footnotes = new ExtendedList<FOFootnote>();
                if (!m_footnotes.Contains(fnote))
                {
                    m_footnotes.push_back(fnote);
                }
            }
        }

        public void deleteFootnote(FOFootnote fnote)
        {
            // Does nothing when the footnote is null or no footnote list exists yet.
            if (fnote != null)
            {
                if (m_footnotes != null)
                {
                    m_footnotes.remove(fnote);
                }
            }
        }

        /// <summary>
        /// Virtual factory, so a derived block type can override it to return its own class.
        /// </summary>
        public virtual FOBlock createObjectOfSameClass(ibex4.renderer.FRenderingContext rc)
        {
            return new FOBlock(rc);
        }

        /// <summary>
        /// Reports whether the block is too short to be split under the combined widows and orphans
        /// limits. A zero sum or an empty block never prevents a split; a single line always does,
        /// and a single nested block defers to that block's own answer.
        /// </summary>
        public override bool getWidowsAndOrphansPreventSplit(int widows, int orphans)
        {
            if (widows + orphans == 0) return false;
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements)) return false;
            if (FormattedElements.size() == 1)
            {
                BlockOrInlineLevelNode n = (BlockOrInlineLevelNode)FormattedElements.first();
                if (n is FFOLine) return true;
                return n is BlockLevelNode && ((BlockLevelNode)n).getWidowsAndOrphansPreventSplit(widows, orphans);
            }
            // Counts leading lines only up to the widows plus orphans total, and stops at the
            // first nested block, which clears onlyLines.
            int countOfLines = 0;
            bool onlyLines = true;
            foreach (ibex4.interfaces.IFormattedLineOrBlock obj in FormattedElements)
            {
                if ((BlockOrInlineLevelNode)obj is FFOLine) countOfLines++; else { onlyLines = false; break; }
                if (countOfLines >= widows + orphans) break;
            }
            // Example: widows 2 and orphans 2 with five leading lines give a count of 4, which
            // meets the total, so the split is allowed.
            if (countOfLines >= widows + orphans) return false;
            // With the image setting on, a line holding an image among the first widows+orphans+1
            // elements lets the split go ahead.
            if (m_rc != null && m_rc.Settings.DisableWidowsForLinesWithImages)
            {
                for (int i = 0; i < widows + orphans + 1; i++)
                {
                    if (i < FormattedElements.size())
                    {
                        ibex4.logical.ObjectWithAttributes obj = (ibex4.logical.ObjectWithAttributes)FormattedElements.getAt(i);
                        if (obj is FFOLine && ((FFOLine)obj).getContainsAnImage())
                        {
                            return false;
                        }
                    }
                }
            }
            // Example: widows 2 and orphans 2 with three lines and no block leave a count of 3,
            // below 4, so splitting is prevented unless the next test passes.
            if (onlyLines && countOfLines < widows + orphans)
            {
                if (FormattedElements.size() > 1)
                {
                    ibex4.logical.ObjectWithAttributes n0 = (ibex4.logical.ObjectWithAttributes)FormattedElements.getAt(0);
                    ibex4.logical.ObjectWithAttributes n1 = (ibex4.logical.ObjectWithAttributes)FormattedElements.getAt(1);
                    if (n0 != null && n1 != null && n0 is FFOLine && n1 is FFOLine)
                    {
                        // When both of the first two lines are taller than this block-progression
                        // threshold, the split is still allowed.
                        int thresh = 60000;
                        if (n0.allocation_block_progression_dimension > thresh && n1.allocation_block_progression_dimension > thresh)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            // Reached when a nested block appears before enough lines were counted.
            return false;
        }

        public int GetFormattedElementCount()
        {
            if (FormattedElements != null) return FormattedElements.Count;
            return 0;
        }

        /// <summary>
        /// Only nested blocks and lines take part; any other entry in the formatted list is
        /// skipped.
        /// </summary>
        public void performPostLayoutExpansionAndAlignmentOfChildren(ibex4.renderer.FRenderingContext rc)
        {
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements)) return;
            foreach (ibex4.logical.ObjectWithAttributes o in FormattedElements)
            {
                if (o is BlockLevelNode)
                {
                    ((BlockLevelNode)o).PerformPostLayoutExpansionAndAlignment(rc);
                }
                else if (o is FFOLine)
                {
                    ((FFOLine)o).performPostLayoutExpansionAndAlignmentOfChildren(rc);
                }
            }
        }

        /// <summary>
        /// An empty child list yields true.
        /// </summary>
        public bool allChildrenHaveKeepWithNext()
        {
            foreach (BlockOrInlineLevelNode n in _children)
            {
                if (!n.getHasKeepWithNextWithinPageOrColumn()) return false;
            }
            return true;
        }

        /// <summary>
        /// Height is borders and padding plus, for each formatted element that is not absolutely
        /// positioned, its allocated height and its space before and after. Example: 2000 of
        /// borders and padding plus two lines of 12000 with no spacing gives 26000 allocated and
        /// 24000 of content.
        /// </summary>
        public override void recalcOwnBPDAfterLockCheck(ibex4.renderer.FRenderingContext rc)
        {
            allocation_block_progression_dimension = 0;
            int borders_and_padding = getBordersAndPaddingBlockProgressionDimension();
            allocation_block_progression_dimension = borders_and_padding;
            int child_bpd = 0;
            if (!ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements))
            {
                foreach (BlockOrInlineLevelNode n in FormattedElements)
                {
                    if (!n.getIsAbsolutelyPositioned())
                    {
                        allocation_block_progression_dimension += n.allocation_block_progression_dimension +
                        n.space_before + n.space_after;
                    }
                }
            }
            allocation_block_progression_dimension = System.Math.Max(allocation_block_progression_dimension, child_bpd);
            // A specified block-progression dimension may replace the summed height here, before
            // the content height is derived from it.
            setBlockProgressionDimensionIfSpecified(false);
            content_block_progression_dimension = allocation_block_progression_dimension - borders_and_padding;
        }

        /// <summary>
        /// A reference-area block is aligned vertically first, then relative positioning is
        /// applied, and only after that are the children processed, so children see the block's
        /// final position.
        /// </summary>
        public override void PerformPostLayoutExpansionAndAlignment(ibex4.renderer.FRenderingContext rc)
        {
            if (this is ibex4.interfaces.AReferenceArea)
            {
                ibex4.utils.VerticalAlignmentHelperForFOBlock valign = rc.getVerticalAlignmentHelper(this);
                if (valign != null) valign.align(this);
            }
            applyAnyRelativePositioning();
            performPostLayoutExpansionAndAlignmentOfChildren(rc);
        }

        public override bool getCanContainCharacterData()
        {
            return true;
        }

        /// <summary>
        /// Returns at once when there are no logical children; otherwise each formatted line or
        /// nested block reports into mc.
        /// </summary>
        public override void getLengthOfLongestLineForTableAutoFormat(ibex4.interfaces.MinContent mc)
        {
            if (_children == null || _children.size() < 1) return;
            foreach (BlockOrInlineLevelNode n in FormattedElements)
            {
                if (n is FFOLine)
                {
                    ((FFOLine)n).getLengthOfLongestLineForTableAutoFormat(mc);
                }
                else if (n is BlockLevelNode)
                {
                    ((BlockLevelNode)n).getLengthOfLongestLineForTableAutoFormat(mc);
                }
            }
            // If nothing set a width, a floor of 100 is used so the measurement is never zero.
            if (mc.contentWidth == 0) mc.contentWidth = 100;
        }

        public void clearFootnotes()
        {
            if (m_footnotes != null) m_footnotes.clear();
        }

        /// <summary>
        /// Each footnote is handed to the region as unpositioned; this block's own list is left
        /// unchanged.
        /// </summary>
        public void copyFootnotesToFootnoteRegion(ibex4.renderer.FRenderingContext rc, ibex4.regions.FORegion region)
        {
            if (region == null) return;
            if (m_footnotes == null) return;
            foreach (FOFootnote fnote in m_footnotes)
            {
                region.addUnpositionedFootnote(fnote);
            }
        }

        public ibex4.constants.EWhitespaceTreatment getWhitespaceTreatment()
        {
            return _whitespace_treatment;
        }

        public ibex4.constants.ELinefeedTreatment getLinefeedTreatment()
        {
            return _linefeed_treatment;
        }

        /// <summary>
        /// Reads the three whitespace-related properties into fields. Any value that is not
        /// recognised keeps the default chosen just before the comparisons.
        /// </summary>
        public override void updateAfterAttributesSet()
        {
            _linefeed_treatment = ibex4.constants.ELinefeedTreatment.treat_as_space;
            string lftemp = get(ibex4.constants.Ids.LINEFEED_TREATMENT).getString(this);
            if ("ignore".Equals(lftemp))
            {
                _linefeed_treatment = ibex4.constants.ELinefeedTreatment.ignore;
            }
            else if ("preserve".Equals(lftemp))
            {
                _linefeed_treatment = ibex4.constants.ELinefeedTreatment.preserve;
            }
            else if ("treat-as-zero-width-space".Equals(lftemp))
            {
                // The warning is logged and linefeeds keep treat_as_space.
                ibex4.logging.Logger.getLogger().warning("treat-as-zero-width-space is not supported");
            }

            _whitespace_treatment = ibex4.constants.EWhitespaceTreatment.ignore_if_surrounding_linefeed;

            string wwhite = get(ibex4.constants.Ids.WHITE_SPACE_TREATMENT).getString(this);
            if ("ignore".Equals(wwhite))
            {
                _whitespace_treatment = ibex4.constants.EWhitespaceTreatment.ignore;
            }
            else if ("preserve".Equals(wwhite))
            {
                _whitespace_treatment = ibex4.constants.EWhitespaceTreatment.preserve;
            }
            else if ("ignore-if-before-linefeed".Equals(wwhite))
            {
                _whitespace_treatment = ibex4.constants.EWhitespaceTreatment.ignore_if_before_linefeed;
            }
            else if ("ignore-if-after-linefeed".Equals(wwhite))
            {
                _whitespace_treatment = ibex4.constants.EWhitespaceTreatment.ignore_if_after_linefeed;
            }

            // Collapsing stays on unless the property is exactly "false".
            _collapseWhitespace = ibex4.constants.EWhitespaceCollapse.collapse;
            string wscollapse = get(ibex4.constants.Ids.WHITE_SPACE_COLLAPSE).getString(this);
            if ("false".Equals(wscollapse))
            {
                _collapseWhitespace = ibex4.constants.EWhitespaceCollapse.preserve;
            }
        }

        public ibex4.constants.EWhitespaceCollapse getWhitespaceCollapse()
        {
            return _collapseWhitespace;
        }

        /// <summary>
        /// A new writer is created on every call; being virtual, a derived block type can supply
        /// another one.
        /// </summary>
        public virtual ibex4.interfaces.IPDFWriter getWriter()
        {
            return new ibex4.destinations.pdf.writers.BlockWriter();
        }

        /// <summary>
        /// Push and pop bracket the visit, so pop runs even when the visitor reports it is
        /// finished. The visitor picks whether to descend into the laid-out formatted elements or
        /// into the logical children, never both.
        /// </summary>
        public override void accept(ibex4.interfaces.IVisitor visitor)
        {
            visitor.push(this);
            visitor.visit(this);
            if (!visitor.getFinished())
            {
                if (visitor.getVisitFormattedElements())
                {
                    if (!ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements))
                    {
                        FormattedElements.accept(visitor);
                    }
                }
                else if (_children != null)
                {
                    _children.accept(visitor);
                }
            }
            visitor.pop();
        }

        public override bool getAllowsText()
        {
            return true;
        }

        public override void GetPartialSolutionsImpl(ibex4.renderer.FRenderingContext rc, ibex4.collections.AreaStack stack, ibex4.layout.FSolution sol, ibex4.utils.GetAreaContext context, int current_column_number)
        {
            // The adaptor wraps this block so the generic vertical-layout helper can read its
            // children; splitImpl builds the same pair.
            ibex4.layout.SolutionHelper ps = new ibex4.layout.SolutionHelper();
            ibex4.layout.SolutionHelperAdaptor sa = new SolutionHelperAdaptor_FOBlock(rc, this);
            ps.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, sa, current_column_number);
        }

        /// <summary>
        /// Called on the remaining part of a split with the new head part: the head gets a fresh
        /// footnote list, so it ends up empty when no footnote ids are found in it. Footnotes whose
        /// numbers occur in the head are moved from this block to the head, keeping their order.
        /// </summary>
        public void fixFootnotesOnSplit(FOBlock head)
        {
            if (m_footnotes == null) return;
            if (m_footnotes.empty()) return;
            head.m_footnotes = new ExtendedList<FOFootnote>();
            var fids = new ExtendedList<int>();
            var v = new visitors.GetAllFootnoteIds(fids);
            // Walks the head's tree with the id-collecting visitor, which fills fids.
            head.accept(v);
            if (!fids.empty())
            {
                int index = 0;
                // The index moves forward only when nothing is removed, because remove_at shifts
                // later entries down. Example: footnotes 3, 4, 5 with head ids {3, 5} leave head
                // [3, 5] and this block [4].
                while (index < m_footnotes.size())
                {
                    FOFootnote fn = m_footnotes.getAt(index);
                    if (fids.Contains(fn.getFootnoteNumber()))
                    {
                        head.m_footnotes.push_back(fn);
                        m_footnotes.remove_at(index);
                    }
                    else index++;
                }
            }
        }

        public void SpaceoutAndCheckOverflow(ibex4.renderer.FRenderingContext rc, ibex4.collections.AreaStack stack, ibex4.renderer.ESituation Situation)
        {
            // Only a line at the end of the formatted list is spaced out, using the situation
            // passed in.
            if (!ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements))
            {
                BlockOrInlineLevelNode o = (BlockOrInlineLevelNode)FormattedElements.last();
                if (o is FFOLine)
                {
                    ((FFOLine)o).SpaceoutAndCheckOverflow(rc, Situation);
                }
            }
        }

        /// <summary>
        /// Finishes a trailing line with the situation AlignAllLines already gave it, marks it as
        /// ended by a block-level node and adds its height to the running cumulative dimension.
        /// </summary>
        public void AlignAndSpaceOutLastLineOfPara(ibex4.renderer.FRenderingContext rc, ibex4.collections.AreaStack stack)
        {
            if ((FormattedElements == null) || (FormattedElements.Count == 0)) return;
            var last = FormattedElements.last();
            if (!(last is FFOLine)) return;
            FFOLine line = (FFOLine)last;
            line.SpaceoutAndCheckOverflow(rc, line.Situation);
            line.TerminatedByBlockLevelNode = true;
            cumulative_block_progression_dimension += line.allocation_block_progression_dimension;
        }

        public int getFormattedLinesAndBlocksCount()
        {
            if (FormattedElements == null) return 0;
            return FormattedElements.size();
        }

        /// <summary>
        /// An empty list stands in for a missing one so callers can always iterate.
        /// </summary>
        public System.Collections.IEnumerator getFormattedLinesAndBlocksEnumerator()
        {
            if (FormattedElements == null)
            {
                return new ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>().GetEnumerator();
            }
            return FormattedElements.GetEnumerator();
        }

        public System.Collections.IEnumerable getFormattedLinesAndBlocksEnumerable()
        {
            if (FormattedElements == null)
            {
                return new ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>();
            }
            return FormattedElements;
        }

        /// <summary>
        /// A line already in the list is not added again.
        /// </summary>
        public void push_back_formatted_element(FFOLine line)
        {
            if (!FormattedElements.contains(line))
                FormattedElements.push_back(line);
        }

        public void push_back_formatted_element(BlockLevelNode block)
        {
            if (!FormattedElements.contains(block))
                FormattedElements.push_back(block);
        }

        public BlockOrInlineLevelNode firstLineOrBlock()
        {
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements)) return null;
            return (BlockOrInlineLevelNode)FormattedElements.first();
        }

        /// <summary>
        /// Drops the first formatted element and trims the logical children it came from, so
        /// content already placed is not laid out again. Returns null, changing nothing, when
        /// either list is empty; otherwise returns the removed element.
        /// </summary>
        public BlockOrInlineLevelNode removeFirstLineOrBlockAndRemoveElementsFromFOTree()
        {
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements) ||
                ExtendedList<BlockOrInlineLevelNode>.empty(_children)) return null;
            BlockOrInlineLevelNode n = (BlockOrInlineLevelNode)FormattedElements.remove_first();
            if (n is BlockLevelNode)
            {
                removeFirstLineOrBlockAndRemoveElementsFromFOTree_block((BlockLevelNode)n);
            }
            else if (n is FFOLine)
            {
                removeFirstLineOrBlockAndRemoveElementsFromFOTree_line((FFOLine)n);
            }
            return n;
        }

        /// <summary>
        /// Finds the block by reference among the logical children and removes it together with
        /// everything before it. Example: children [A, B, C] with block B at index 1 call
        /// remove_first_n(2), leaving [C].
        /// </summary>
        private void removeFirstLineOrBlockAndRemoveElementsFromFOTree_block(BlockLevelNode block)
        {
            int index = 0;
            bool found = false;
            for (; index < _children.size(); index++)
            {
                if (block == _children.getAt(index)) { found = true; break; }
            }
            if (found)
            {
                _children.remove_first_n(index + 1);
                return;
            }
            if (!empty())
            {
                _children.first();
            }
        }

        /// <summary>
        /// Tells whether the elements after the first accepted ones are too few lines to satisfy
        /// widows. A remaining count that does not exceed widows counts as too few. Example: six
        /// elements, four accepted, widows 2 leave two lines; 2 is not greater than 2, so the
        /// result is true if one of them holds text.
        /// </summary>
        public bool getRemainingLinesAreNotEnoughForWidows(int accepted)
        {
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements)) return false;
            if (accepted >= FormattedElements.size()) return false;
            int i = @get(ibex4.constants.Ids.WIDOWS).getInteger(this);
            if (i == 0) return false;
            // Any block among the remaining elements, zero widows, or everything already accepted
            // gives false.
            if ((FormattedElements.size() - accepted) > i) return false;
            bool contains_a_line_with_text = false;
            for (int j = accepted; j < FormattedElements.size(); j++)
            {
                BlockOrInlineLevelNode o = (BlockOrInlineLevelNode)FormattedElements.getAt(j);
                if (!(o is FFOLine)) return false;
                if (!((FFOLine)o).getContainsOnlyLineFeedsOrEmpty()) contains_a_line_with_text = true;
            }
            if (!contains_a_line_with_text) return false; // do not treat a page as lonely with only empty lines
            // Unlike the loop above, this image check starts at index 0 and looks at the first
            // widows+1 elements.
            if (m_rc != null && m_rc.Settings.DisableWidowsForLinesWithImages)
            {
                for (int j = 0; j < i + 1; j++)
                {
                    if (j < FormattedElements.size())
                    {
                        ibex4.logical.ObjectWithAttributes obj = (ibex4.logical.ObjectWithAttributes)FormattedElements.getAt(j);
                        if (obj is FFOLine && ((FFOLine)obj).getContainsAnImage())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gives every line an alignment situation from its position and from what follows it, then
        /// aligns and positions its words.
        /// </summary>
        private void AlignAllLines(ibex4.renderer.FRenderingContext rc, ibex4.collections.AreaStack stack)
        {
            if ((FormattedElements == null) || (FormattedElements.Count == 0)) return;
            var lines = new System.Collections.Generic.List<FFOLine>();
            // Builds a list parallel to the formatted elements, with null standing in for each
            // nested block, so neighbours can be tested by index.
            for (var i = 0; i < FormattedElements.Count; i++)
            {
                if (FormattedElements[i] is FFOLine)
                {
                    lines.Add((FFOLine)FormattedElements[i]);
                }
                else
                {
                    lines.Add(null);
                }
            }
            // A line counts as followed by a non-line block when it is the final element or the
            // next element is a block.
            for (var i = 0; i < lines.Count; i++)
            {
                if (lines[i] != null)
                {
                    FFOLine line = lines[i];
                    if (i == lines.Count - 1)
                    {
                        line.bFollowingSiblingIsBlockAreaWhichIsNotLineArea = true;
                    }
                    else if (lines[i + 1] == null)
                    {
                        line.bFollowingSiblingIsBlockAreaWhichIsNotLineArea = true;
                    }
                    else line.bFollowingSiblingIsBlockAreaWhichIsNotLineArea = false;
                }
            }

            for (var i = 0; i < lines.Count; i++)
            {
                FFOLine line = lines[i];
                if (line == null) continue;
                // A lone line becomes Only when text-indent is set on it or an ancestor, First
                // when text-align-last is set, and otherwise Last.
                if (i == 0)
                {
                    if (lines.Count == 1)
                    {
                        if (line.GetHasPropertyOnThisOrOnSomeParent(ibex4.constants.Ids.TEXT_INDENT))
                        {// fix for onlychild and first
                            line.Situation = ibex4.renderer.ESituation.Only;
                        }
                        else if (line.GetHasPropertyOnThisOrOnSomeParent(ibex4.constants.Ids.TEXT_ALIGN_LAST))
                        {
                            line.Situation = ibex4.renderer.ESituation.First;
                        }
                        else line.Situation = ibex4.renderer.ESituation.Last;
                    }
                    else if (line.GetHasPropertyOnThisOrOnSomeParent(ibex4.constants.Ids.TEXT_ALIGN_LAST))
                    {
                        line.Situation = ibex4.renderer.ESituation.First;
                    }
                    else if (line.bFollowingSiblingIsBlockAreaWhichIsNotLineArea) line.Situation = ibex4.renderer.ESituation.Last;
                    else if (line.GetTerminatedByLineFeed())
                    {
                        line.Situation = ibex4.renderer.ESituation.Last;
                    }
                    else line.Situation = ibex4.renderer.ESituation.Normal;
                }
                else if (i == lines.Count - 1)
                {
                    line.Situation = ibex4.renderer.ESituation.Last;
                }
                else if (line.bFollowingSiblingIsBlockAreaWhichIsNotLineArea) line.Situation = ibex4.renderer.ESituation.Last;
                else if (line.GetTerminatedByLineFeed())
                {
                    line.Situation = ibex4.renderer.ESituation.Last;
                }
                else line.Situation = ibex4.renderer.ESituation.Normal;
            }
            // Alignment runs only after every situation is known.
            for (var i = 0; i < lines.Count; i++)
            {
                FFOLine line = lines[i];
                if (line == null) continue;
                line.ExpandLeadersThenAlignThenPositionWords(rc, this, line.Situation);
            }
        }

        public override bool getCanContainBlockLevelChildren()
        {
            return true;
        }

        public override bool getCanContainInlineLevelChildren()
        {
            return true;
        }

        public FFOLine getActiveLine()
        {
            return _active_line;
        }

        public void setActiveLine(FFOLine line)
        {
            _active_line = line;
        }

        /// <summary>
        /// Lays out the block's children within bpd_limit and returns whether content remains to be
        /// placed. The order matters: traits must be ready before placement, and alignment needs
        /// the complete line list.
        /// </summary>
        public override bool positionChildElementsImpl(ibex4.renderer.FRenderingContext rc,
            ibex4.collections.AreaStack stack,
            int bpd_limit,
            bool discardOverflow,
            ibex4.layout.Spacing spacing,
            int current_column_number_zerobased)
        {
            // Starts from an empty formatted list so lines from an earlier attempt are not kept.
            clearFormattedElements();

            calcTraits();

            // Placement fills FormattedElements; this block is passed both as the parent and as
            // the destination for text.
            bool moreContent = ibex4.layout.ChildPlacer.placeChildren(rc, stack, bpd_limit, discardOverflow,
                spacing, this, this, current_column_number_zerobased);
            _active_line = null;

            // Checked only when end-indent is set on this block itself, not inherited.
            if (GetHasPropertyNotInherited(ibex4.constants.Ids.END_INDENT))
            {
                fixLastLineEndIndent(rc);
            }

            // AlignAllLines sets each line's situation, which the last-line step then reuses.
            AlignAllLines(rc, stack);
            AlignAndSpaceOutLastLineOfPara(rc, stack);

            // A locked height is left unchanged.
            if (!getBPDLocked()) recalculateOwnBlockProgressionDimension(rc);
            return moreContent;
        }

        public override string ToString()
        {
            return "fo:block id="
                    + id();
        }

        /// <summary>
        /// Acts only for a negative end-indent set directly on this block, with at least two
        /// formatted elements ending in a line, and then calls GetSumOfWords on that last line.
        /// </summary>
        private void fixLastLineEndIndent(ibex4.renderer.FRenderingContext rc)
        {
            if (!GetHasPropertyNotInherited(ibex4.constants.Ids.END_INDENT)) return;
            int ei = get(ibex4.constants.Ids.END_INDENT).getMps(this);
            if (ei >= 0) return;
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.size(FormattedElements) < 2) return;
            object o = FormattedElements.last();
            if (!(o is FFOLine)) return;
            FFOLine l = (FFOLine)o;
            l.GetSumOfWords();
        }

        public void clearFormattedElements()
        {
            if (!ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements))
            {
                FormattedElements.clear();
            }
        }

        /// <summary>
        /// Overwrites the space-after of the last formatted element and then recalculates this
        /// block's height so the new space is included.
        /// </summary>
        public override void setSpaceAfterOnLastChild(ibex4.renderer.FRenderingContext rc, int requestedSpaceAfter)
        {
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements))
            {
                return;
            }
            ((ibex4.logical.ObjectWithAttributes)FormattedElements.last()).space_after = requestedSpaceAfter;
            recalculateOwnBlockProgressionDimension(rc);

        }

        public override BlockLevelNode splitImpl(ibex4.renderer.FRenderingContext rc,
        ibex4.collections.AreaStack stack, ibex4.regions.FORegion region,
        ibex4.layout.FSolution best, ExtendedList<object> regionUnpositionedBlocks, int current_column_number)
        {
            ibex4.layout.SolutionHelperAdaptor sa = new SolutionHelperAdaptor_FOBlock(rc, this);
            ibex4.layout.SolutionHelper ps = new ibex4.layout.SolutionHelper();
            return ps.splitForVerticalLayout(rc, stack, region, best, sa, regionUnpositionedBlocks, current_column_number);
        }

        /// <summary>
        /// Gathers width data for table auto layout; widths specified on the block return straight
        /// away. Inline children sum their full text width, and their longest word is summed under
        /// wrap-option no-wrap or maximised otherwise. Nested blocks contribute maxima for both
        /// values.
        /// </summary>
        public override ibex4.utils.columnwidthcalcs.AutoData getCalculateAutoDataImpl(ibex4.renderer.FRenderingContext rc, int depth)
        {
            ibex4.utils.columnwidthcalcs.AutoData data = new ibex4.utils.columnwidthcalcs.AutoData();
            if (checkForSpecifiedWidths(data)) return data;
            bool force_width_to_block_size = "no-wrap".Equals(get(ibex4.constants.Ids.WRAP_OPTION).getSpecifiedWithUnits());
            foreach (BlockOrInlineLevelNode n in _children)
            {
                if (n is formattingobjects.inline.FInlineLevelNode)
                {
                    ibex4.utils.columnwidthcalcs.AutoData temp = n.getCalculateAutoDataImpl(rc, depth);
                    // Inline border and padding are added to each child's longest word by changing
                    // that child's returned data. Example: longest words 3000 and 5000 with 1000
                    // of padding give 6000 when wrapping and 10000 under no-wrap.
                    int bp = getBorderAndPaddingInline();
                    if (temp != null)
                    {
                        temp.longest_word_mps += bp;
                        data.all_words_mps += temp.all_words_mps;
                        if (force_width_to_block_size)
                        {//no-wrap on the block area means sum of all inline children
                            data.longest_word_mps += temp.longest_word_mps;
                        }
                        else
                        {
                            data.longest_word_mps = System.Math.Max(data.longest_word_mps, temp.longest_word_mps);
                        }
                        data.maximum_width_specified = System.Math.Max(data.maximum_width_specified, temp.maximum_width_specified);
                        data.minimum_width_specified = System.Math.Max(data.minimum_width_specified, temp.minimum_width_specified);
                    }
                }
                else if (n is BlockLevelNode)
                {
                    ibex4.utils.columnwidthcalcs.AutoData temp = n.getCalculateAutoDataImpl(rc, depth);
                    int bp = getBorderAndPaddingInline();
                    if (temp != null)
                    {
                        temp.longest_word_mps += bp;
                        data.all_words_mps = System.Math.Max(data.all_words_mps, temp.all_words_mps);
                        data.longest_word_mps = System.Math.Max(data.longest_word_mps, temp.longest_word_mps);
                        data.maximum_width_specified = System.Math.Max(data.maximum_width_specified, temp.maximum_width_specified);
                        data.minimum_width_specified = System.Math.Max(data.minimum_width_specified, temp.minimum_width_specified);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Reorders and shapes the lines for bidirectional text. Nothing changes when the writing
        /// mode is lr-tb and no line asks for bidi or shaping.
        /// </summary>
        public void ApplyBidiToBlock(ibex4.renderer.FRenderingContext rc, EBidiOperation BidiOp)
        {
            if ((FormattedElements == null) || (FormattedElements.empty())) return;
            bool require_shaping_bidi = false;
            string Direction = get(ibex4.constants.Ids.WRITING_MODE).getSpecifiedWithUnits();
            if (!Direction.Equals("lr-tb"))
            {
                require_shaping_bidi = true;
            }
            else
            {
                foreach (BlockOrInlineLevelNode n in FormattedElements)
                {
                    if ((n is FFOLine) && ((FFOLine)n).GetRequiresBidiOrShaping())
                    {
                        require_shaping_bidi = true;
                        break;
                    }
                }
            }
            if (!require_shaping_bidi) return;
            // Consecutive lines form one paragraph; each nested block ends the paragraph and is
            // copied across unchanged.
            var lines = new ExtendedList<FFOLine>();
            var new_formatted_elements = new ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>();
            foreach (ibex4.interfaces.IFormattedLineOrBlock obj in FormattedElements)
            {
                if (obj is FFOLine)
                {
                    lines.Add(obj as FFOLine);
                }
                else
                {//not a line so end of paragraph...
                    if ((lines != null) && (lines.Count > 0))
                    {
                        BidiOneParagraph(rc, lines, Direction, new_formatted_elements, BidiOp);
                        lines.clear();
                    }
                    new_formatted_elements.push_back(obj);
                }
            }
            if ((lines != null) && (lines.Count > 0))
            {//last lines of last paragraph...
                BidiOneParagraph(rc, lines, Direction, new_formatted_elements, BidiOp);
            }

            // The formatted list is refilled with whatever BidiOneParagraph appended plus the
            // blocks between paragraphs.
            FormattedElements.Clear();
            FormattedElements.AddRange(new_formatted_elements);

        }

        /// <summary>
        /// Linear search; a null array returns false.
        /// </summary>
        private static bool arrayContains(int[] array, int value)
        {
            if (array == null) return false;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == value) return true;
            }
            return false;
        }

        private void RemoveInactiveEdges(ExtendedList<FFOLine> InLines)
        {
            if (InLines == null) return;
            foreach (FFOLine line in InLines)
            {
                line.removeInactiveEdges();
            }
        }

        private void RemoveMarkers(ExtendedList<FFOLine> InLines)
        {
            if (InLines == null) return;
            foreach (FFOLine line in InLines)
            {
                line.removeMarkers();
            }
        }

        /// <summary>
        /// Rebuilds one paragraph's lines in visual order and appends them to
        /// new_formatted_elements. Letters from every line are joined into one sequence, the
        /// reference bidi algorithm reorders it line by line, and each letter is put back into a
        /// node on the matching new line. Attributes of the input line at the same index are then
        /// copied onto each new line before shaping and alignment.
        /// </summary>
        public void BidiOneParagraph(ibex4.renderer.FRenderingContext rc, ExtendedList<FFOLine> InLines, string WritingMode,
        ExtendedList<ibex4.interfaces.IFormattedLineOrBlock> new_formatted_elements, EBidiOperation BidiOp)
        {
            if ((InLines == null) || (InLines.Count == 0)) return;

            // A single line holding only linefeeds or nothing is passed through unchanged.
            if (InLines.size() == 1)
            {
                FFOLine l = InLines[0];
                if (l.getContainsOnlyLineFeedsOrEmpty())
                {
                    new_formatted_elements.push_back(l);
                    return;
                }
            }

            var text_codes = new ExtendedList<ibex4.constants.EBidiType>();
            var original_words = new ExtendedList<object>();
            var letter_objects = new ExtendedList<ibex4.formattingobjects.inline.FLetter>();
            var paragraph_boundries = new ExtendedList<int>();

            // In the final bidi pass, inactive edges and markers are removed from the lines before
            // their letters are collected.
            if (rc.GetInFinalBidiProcessing())
            {
                RemoveInactiveEdges(InLines);
                RemoveMarkers(InLines);
            }

            // Each text node adds all its letters with their own bidi types; leaders and other
            // inline nodes add one placeholder letter of code 0 and type ON that points back to
            // the node.
            foreach (FFOLine line in InLines)
            {
                if (!line.empty())
                {
                    int letter_number = 0;
                    foreach (ibex4.formattingobjects.inline.FInlineLevelNode n in line)
                    {
                        if (n is ibex4.formattingobjects.inline.FOLeader)
                        {
                            text_codes.push_back(ibex4.constants.EBidiType.ON);
                            original_words.push_back(n);
                            var fletter = new ibex4.formattingobjects.inline.FLetter(0, ibex4.constants.EBidiType.ON);
                            fletter.OriginalWord = n;
                            letter_objects.push_back(fletter);
                        }
                        else if (n is ibex4.formattingobjects.inline.FPCDATA)
                        {
                            ibex4.formattingobjects.inline.FPCDATA f_text = (ibex4.formattingobjects.inline.FPCDATA)n;
                            // get all the letters...
                            foreach (ibex4.formattingobjects.inline.FLetter letter in f_text)
                            {
                                letter.OriginalWord = n;
                                letter.FontSize = f_text.FontSize;
                                text_codes.push_back(letter.BidiType);
                                letter_objects.push_back(letter);
                            }
                        }
                        else
                        {
                            text_codes.push_back(ibex4.constants.EBidiType.ON);
                            original_words.push_back(n);
                            var fletter = new ibex4.formattingobjects.inline.FLetter(0, ibex4.constants.EBidiType.ON);
                            fletter.OriginalWord = n;
                            letter_objects.push_back(fletter);
                        }
                        letter_number++;
                    }
                }
                // Stores the running letter count after each line as that line's end. Example:
                // lines of 5 and 3 letters give boundaries [5, 8].
                paragraph_boundries.push_back(text_codes.size());
            }
            if (text_codes.empty()) return; // error

            var Bidi_Chars = text_codes.ToArray();
            var letters = letter_objects.ToArray();
            var line_end_indices = paragraph_boundries.ToArray();

            if (Bidi_Chars.Length == 0) return; // error
            // Base direction is 1 for rl-tb and 0 for lr-tb; for other modes the first strong type
            // decides, L, LRE or LRO giving 0 and R, AL, RLE or RLO giving 1. With no strong
            // letter it stays 0.
            int bidi_dir = 0;
            if ("rl-tb".Equals(WritingMode))
            {
                bidi_dir = 1;
            }
            else if ("lr-tb".Equals(WritingMode))
            {
                bidi_dir = 0;
            }
            else
            {
                foreach (ibex4.constants.EBidiType b in Bidi_Chars)
                {
                    if (b == ibex4.constants.EBidiType.L || b == ibex4.constants.EBidiType.LRE || b == ibex4.constants.EBidiType.LRO)
                    {
                        bidi_dir = 0;
                        break;
                    }
                    if (b == ibex4.constants.EBidiType.R || b == ibex4.constants.EBidiType.AL || b == ibex4.constants.EBidiType.RLE || b == ibex4.constants.EBidiType.RLO)
                    {
                        bidi_dir = 1;
                        break;
                    }
                }
            }
            var bidi = new ibex4.bidi.FBidiReferenceAlgorithm(Bidi_Chars, bidi_dir);
            bidi.RunAlgorithm();
            // Reordering is applied per line, using the recorded line ends.
            int[] reordered_letters = bidi.getReordering(line_end_indices);
            if ((reordered_letters == null) || (reordered_letters.Length == 0)) return;

            // now build the new line based on the items..
            var new_lines = new ExtendedList<FFOLine>();
            ibex4.formattingobjects.inline.FInlineLevelNode previous_node = null;
            var new_line = new FFOLine(rc);
            new_line.setParent(this);
            ibex4.constants.EBidiType[] res_types = bidi.GetResultTypes();

            for (int j = 0; j < reordered_letters.Length; j++)
            {
                // Reaching a recorded line end closes the current output line and starts a new
                // one, so lines keep their original letter counts.
                if (arrayContains(line_end_indices, j))
                {
                    // new line after each of these ...
                    new_line.recalcWidthOfEachChild();
                    new_lines.push_back(new_line);
                    new_line = new FFOLine(rc);
                    new_line.setParent(this);
                    previous_node = null;
                }

                ibex4.formattingobjects.inline.FLetter ilet = letters[reordered_letters[j]];
                if (ibex4.bidi.BidiControlCodes.getIsControlCode(ilet.CodePoint)) continue; // remove control codes

                // Letters below the character limit may be replaced by their mirrored form, based
                // on the resolved types.
                if (ilet.CodePoint < ibex4.creation.CharacterProcessor.MAX_CHAR_VALUE)
                {
                    ilet.CodePoint = bidi.mirror(res_types, reordered_letters[j], (char)ilet.CodePoint);
                }

                ibex4.formattingobjects.inline.FInlineLevelNode original = ilet.OriginalWord;
                if (original == null) continue;

                // texts that would not be broken because of shaping, may be combined into multiple nodes
                // and now can't be, since we have to uncombine them in the right order
                if (!(original is ibex4.formattingobjects.inline.FPCDATA))
                {
                    new_line.push_back(original);
                    previous_node = null;
                }
                else
                {
                    ibex4.formattingobjects.inline.FPCDATA orig_text = (ibex4.formattingobjects.inline.FPCDATA)original;
                    if (new_line.contains(orig_text))
                    {
                        if (!orig_text.empty() && ((previous_node == null) || (orig_text != previous_node)))
                        {
                            ibex4.formattingobjects.inline.FPCDATA new_text = (ibex4.formattingobjects.inline.FPCDATA)orig_text.Clone();
                            // The edges are cleared on both sides of the cut: the trailing edge on
                            // the original and the leading edge on the fragment.
                            orig_text.trailing_edges.clear();
                            new_text.leading_edges.clear();
                            new_text.makeNewChildrenList();
                            new_text.allocation_ipd = 0;
                            new_text.content_ipd = 0;
                            new_text.space_after = 0;
                            new_text.space_before = 0;
                            new_text.start_encroachment = 0;
                            new_text.end_encroachment = 0;
                            new_text._cached_after_indent = 0;
                            new_text._cached_after_indent_is_set = false;
                            new_text._cached_before_indent = 0;
                            new_text._cached_before_indent_is_set = false;
                            new_text.allocation_offset_left_edge = 0;
                            new_text.allocation_offset_top_edge = 0;
                            new_text.calcTraits();
                            new_text.ClearLetters();
                            new_text.content_offset_left_edge = 0;
                            new_text.cumulative_block_progression_dimension = 0;
                            new_text.end_encroachment = 0;
                            new_text.inline_raw_space_end = 0;
                            new_text.inline_raw_space_start = 0;
                            new_text.padding_left = 0;
                            new_text.padding_right = 0;
                            new_text.calculateWidth(rc, null);
                            new_line.push_back(new_text);
                            previous_node = new_text;
                            new_text.AddLetter(ilet);
                        }
                        else
                        {
                            previous_node = original;
                            orig_text.AddLetter(ilet);
                        }
                    }
                    else
                    {
                        // On first use the node drops its old letters so only the reordered ones
                        // are kept.
                        orig_text.ClearLetters();
                        new_line.push_back(orig_text);
                        previous_node = original;
                        orig_text.AddLetter(ilet);
                    }
                }
            }

            // The final line has no boundary inside the loop, so it is closed here.
            new_line.recalcWidthOfEachChild();
            new_lines.push_back(new_line);

            FFOLine first_line = InLines.first();
            FFOLine last_line = InLines.last();
            int text_indent = first_line.getTextIndent();
            int block_last_line_end_indent = last_line.getBlockLastLineEndIndent();

            // New lines beyond the number of input lines keep their default situation and
            // alignment.
            int count = new_lines.Count;
            for (int i = 0; i < count; i++)
            {
                FFOLine l = new_lines.getAt(i);
                if (i < InLines.Count)
                {
                    l.Situation = InLines[i].Situation;
                    l.FinalHorizontalAlignment = InLines[i].FinalHorizontalAlignment;
                }

                // Text-indent moves to the first new line and end-indent to the last, wherever the
                // reordering put the letters.
                if (i == 0)
                {
                    l.setTextIndent(text_indent);
                    l.RecalcContentIPD();
                }

                if (i + 1 == count)
                {
                    l.setBlockLastLineEndIndent(block_last_line_end_indent);
                }

                if (i < InLines.size())
                {
                    FFOLine ineline = InLines.getAt(i);
                    l.setAreaFieldsAndColorsFrom(ineline, false, false);
                }

                l.setParent(this);
                new_formatted_elements.push_back(l);

                if (!rc.Settings.DisableBIDIShaping)
                {
                    ShapeOneLine(rc, bidi_dir, l, BidiOp);
                }

                // Trailing spaces are removed before alignment so they take no width.
                l.deleteTrailingSpaces().ExpandLeadersThenAlignThenPositionWords(rc, this, l.Situation);

                // For a right-to-left base direction, the first line's indent is taken off its
                // left offset.
                if ((i == 0) && (bidi_dir == 1) && (l.getTextIndent() != 0))
                {
                    l.content_offset_left_edge -= l.getTextIndent();
                }
            }
        }

        /// <summary>
        /// Shapes the Arabic text of one line. A text node that is Arabic but not a numeral starts
        /// a run, which takes in the immediately following text nodes that are not whitespace and
        /// have the same font size and font list. A lone node is shaped by itself.
        /// </summary>
        private void ShapeOneLine(ibex4.renderer.FRenderingContext rc, int bidi_start_embedding_level, FFOLine line, EBidiOperation BidiOp)
        {
            if ((line == null) || (line.empty())) return;
            ibex4.bidi.BidiTypeResolver bidiobj = rc.getBidiTypeResolver();
            int n = line.size();
            int i = 0;
            while (i < n)
            {
                ibex4.formattingobjects.inline.FInlineLevelNode node = line.getAt(i);
                if (!(node is ibex4.formattingobjects.inline.FPCDATA))
                {
                    ++i;
                    continue;
                }
                ibex4.formattingobjects.inline.FPCDATA text = (ibex4.formattingobjects.inline.FPCDATA)node;
                bool IsArabicNotANumeral = text.getIsArabicNotANumeral(bidiobj);

                if (!IsArabicNotANumeral)
                {
                    ++i;
                    continue;
                }
                else if (IsArabicNotANumeral)
                {
                    int countOfRtlLetters = 1;
                    int startOfRtl = i;
                    ++i;
                    // A break skips the loop increment, so i stays on the first node after the run
                    // and the outer loop continues from there.
                    for (bool keepGoing = true; i < n && keepGoing; ++i)
                    {
                        ibex4.formattingobjects.inline.FInlineLevelNode onextToLettersRun = line.getAt(i);
                        if (onextToLettersRun.getIsWhitespace() || !(onextToLettersRun is ibex4.formattingobjects.inline.FPCDATA))
                        {
                            break;
                        }

                        ibex4.formattingobjects.inline.FPCDATA textnextToLettersRun = (ibex4.formattingobjects.inline.FPCDATA)onextToLettersRun;
                        if (textnextToLettersRun.FontSize != text.FontSize ||
                        textnextToLettersRun.Fonts != text.Fonts)
                        {
                            break;
                        }
                        countOfRtlLetters++;
                    }
                    if (countOfRtlLetters == 1)
                    {
                        text.ShapeOneWord(rc, bidi_start_embedding_level, BidiOp);
                    }
                    else
                    {
                        // shape all the text at once ...
                        // which can make glyphs appear on consecutive words
                        ibex4.formattingobjects.inline.FPCDATA tempShaping = new ibex4.formattingobjects.inline.FPCDATA(rc);
                        tempShaping.Fonts = new ibex4.formattingobjects.inline.FWordFontList(text.Fonts);
                        tempShaping.FontSize = text.FontSize;
                        for (int p = 0; p < countOfRtlLetters; p++)
                        {
                            ibex4.formattingobjects.inline.FPCDATA ptemp = (ibex4.formattingobjects.inline.FPCDATA)line.getAt(startOfRtl + p);
                            tempShaping.add_range(ptemp.getLetters());
                        }
                        // The run's letters are shaped together in a temporary node so that joins
                        // can cross node boundaries.
                        int originalCount = tempShaping.getLetterCount();
                        tempShaping.ShapeOneWord(rc, bidi_start_embedding_level, BidiOp);
                        // When the letter count is unchanged, the shaped letters are dealt back in
                        // order by each node's previous count, and each node's width is
                        // recomputed. Example: nodes of 3 and 4 letters receive shaped letters 0–2
                        // and 3–6.
                        if (tempShaping.getLetterCount() == originalCount)
                        {
                            // restore;
                            ExtendedList<ibex4.formattingobjects.inline.FLetter> letters = tempShaping.getLetters();
                            int iindex = 0;
                            for (int p = 0; p < countOfRtlLetters; p++)
                            {
                                ibex4.formattingobjects.inline.FPCDATA ptemp = (ibex4.formattingobjects.inline.FPCDATA)line.getAt(startOfRtl + p);
                                int count = ptemp.getLetterCount();
                                ptemp.ClearLetters();
                                for (int ll = 0; ll < count; ll++)
                                {
                                    if ((ll + iindex) < letters.size())
                                    {
                                        ptemp.AddLetter(letters.getAt((ll + iindex)));
                                    }
                                }
                                iindex += count;
                                ptemp.calculateWidth(rc, null);
                            }
                        }
                        else
                        {
                            // revert
                            for (int p = 0; p < countOfRtlLetters; p++)
                            {
                                ibex4.formattingobjects.inline.FPCDATA ptemp = (ibex4.formattingobjects.inline.FPCDATA)line.getAt(startOfRtl + p);
                                ptemp.ShapeOneWord(rc, bidi_start_embedding_level, BidiOp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from the logical children whatever the first line consumed, trying three ways in
        /// turn. First, if the line's last inline node is a direct child, it and every earlier
        /// child are dropped. Second, if the formatted list now starts with a block, only the
        /// children before that block are dropped. Third, the node is found nested inside a child
        /// and each level is trimmed down the found path.
        /// </summary>
        private void removeFirstLineOrBlockAndRemoveElementsFromFOTree_line(FFOLine line)
        {
            if (empty() || line.empty()) return;
            ibex4.formattingobjects.inline.FInlineLevelNode lastnode = line.last();
            int index = _children.find(lastnode);
            if (index != -1)
            {
                _children.remove_first_n(index + 1);
                return;
            }
            if (FormattedElements != null)
            {
                // The formatted list no longer holds the removed line here, so its first entry is
                // the element that followed it.
                ibex4.logical.ObjectWithAttributes o = (ibex4.logical.ObjectWithAttributes)FormattedElements.first();
                if (o is BlockLevelNode)
                {
                    index = _children.find((BlockLevelNode)o);
                    if (index != -1)
                    {
                        _children.remove_first_n(index);
                    }
                    return;
                }
            }
            if (line.empty()) return;
            int n = line.size() - 1;
            while ((n >= 0) && (n < line.size()))
            {
                lastnode = line.getAt(n);
                break;
            }
            if (lastnode == null) return;
            bool found = false;
            // The visitor searches each child in turn for the line's final node and records the
            // path of nodes that leads to it.
            var wfv = new visitors.WordFindingVisitor(lastnode);
            for (int i = 0; i < _children.size(); i++)
            {
                ibex4.logical.ObjectWithAttributes o = _children.getAt(i);
                if (o is ibex4.interfaces.IVisitable)
                {
                    ((ibex4.interfaces.IVisitable)o).accept(wfv);
                    if (wfv.getFound())
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                ExtendedList<ibex4.logical.ObjectWithAttributes> stack_of_nodes = wfv.getFoundStack();
                bool done = true;
                ExtendedList<BlockOrInlineLevelNode> children_copy = _children;
                int indx = 0;
                while (done)
                {
                    if ((children_copy == null) || (children_copy.empty()) || (ExtendedList<ibex4.logical.ObjectWithAttributes>.size(stack_of_nodes) <= indx)) break;
                    BlockOrInlineLevelNode o = (BlockOrInlineLevelNode)stack_of_nodes.getAt(indx);
                    int ind = children_copy.find(o);
                    if (ind == -1) break;
                    var temp = new ExtendedList<BlockOrInlineLevelNode>();

                    for (int i = ind; i < children_copy.size(); i++)
                    {
                        temp.Add(children_copy.getAt(i));
                    }
                    children_copy.clear();
                    children_copy.add_range_front(temp);
                    if (children_copy.empty()) break;
                    ibex4.logical.ObjectWithAttributes lo = temp.first();
                    if (!((lo is ibex4.formattingobjects.inline.FInlineLevelNode) && (lo is ibex4.interfaces.IInlineLevelNodeWithChildren))) break;
                    children_copy = ((ibex4.interfaces.IInlineLevelNodeWithChildren)lo).getChildren();
                    indx++;
                }
            }
        }

        /// <summary>
        /// Splitting is allowed with no formatted list at all and refused for a single line. A
        /// block made only of lines and shorter than widows plus orphans cannot be split. Example:
        /// widows 2 and orphans 2 with three lines gives false; three elements including a block
        /// give true.
        /// </summary>
        protected override bool getCanBeSplit_WidowsOrphans(ibex4.renderer.FRenderingContext rc, ibex4.utils.GetAreaContext childContext)
        {
            if (FormattedElements == null) return true;
            if ((FormattedElements.size() == 1) &&
                ((ibex4.logical.ObjectWithAttributes)FormattedElements.first() is FFOLine))
            {
                return false;
            }
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.size(FormattedElements) < (getWidows() + getOrphans()))
            {
                var countLines = 0;
                foreach (ibex4.interfaces.IFormattedLineOrBlock line in FormattedElements)
                {
                    if ((ibex4.logical.ObjectWithAttributes)(object)line is FFOLine) countLines++;
                }
                if (countLines == ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.size(FormattedElements))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null word is ignored; otherwise the word becomes a logical child parented to this
        /// block.
        /// </summary>
        public void push_back(ibex4.formattingobjects.inline.FInlineLevelNode word)
        {
            if (word != null)
            {
                _children.push_back(word);
                word.setParent(this);
            }
        }

        public void push_back(BlockLevelNode block)
        {
            _children.push_back(block);
            block.setParent(this);
        }

        /// <summary>
        /// Returns the first logical child, or null only when the child list itself is null.
        /// </summary>
        public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
        {
            if (_children == null) return null;
            return _children.first();
        }

        public int getCountOfChildren()
        {
            return ExtendedList<BlockOrInlineLevelNode>.size(_children);
        }

        public ibex4.logical.ObjectWithAttributes getFirstChild()
        {
            if (ExtendedList<BlockOrInlineLevelNode>.empty(_children)) return null;
            return _children.first();
        }

        public int getCountOfVerticalChildren()
        {
            return ExtendedList<BlockOrInlineLevelNode>.size(_children);
        }

        public ibex4.logical.ObjectWithAttributes getLastChild()
        {
            if (ExtendedList<BlockOrInlineLevelNode>.empty(_children)) return null;
            return _children.last();
        }

        /// <summary>
        /// Emptiness is judged by the logical children, not by the formatted lines.
        /// </summary>
        public override bool empty()
        {
            return ExtendedList<BlockOrInlineLevelNode>.empty(_children);
        }

        /// <summary>
        /// The base clone is completed with the list returned by _children.Clone(), its entries
        /// re-parented to the clone, and an empty formatted list, so the clone is laid out again.
        /// The footnote list is new but holds the same footnote objects.
        /// </summary>
        public override object Clone()
        {
            FOBlock result = (FOBlock)base.Clone();
            if (_children != null)
            {
                result._children = (ExtendedList<BlockOrInlineLevelNode>)_children.Clone();
                FormattingHelper.setParentOfAllChildrenInCollection(result, result._children);
            }
            result.FormattedElements = new ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>();
            if (m_footnotes != null)
            {
                result.m_footnotes = new ExtendedList<FOFootnote>();
                result.m_footnotes.add_range(m_footnotes);
            }
            return result;
        }

        public void clear()
        {
            if (_children != null) _children.clear();
        }

        public void insert_after(BlockOrInlineLevelNode existing, BlockOrInlineLevelNode newone)
        {
            if (_children != null) _children.insert_after(existing, newone);
        }

        public ExtendedList<BlockOrInlineLevelNode> getCopyOfChildList()
        {
            var r = new ExtendedList<BlockOrInlineLevelNode>();
            if (_children != null)
                r.add_range(_children);
            return r;
        }

        public void remove_last()
        {
            if (_children != null && !_children.empty())
                _children.remove_last();
        }

        public ibex4.interfaces.IFormattedLineOrBlock getLastFormattedElement()
        {
            if (FormattedElements == null || FormattedElements.empty()) return null;
            return FormattedElements.last();
        }

        public ibex4.interfaces.IFormattedLineOrBlock getFirstFormattedElement()
        {
            if (FormattedElements == null || FormattedElements.empty()) return null;
            return FormattedElements.first();
        }

        /// <summary>
        /// Only the block's first line is flagged as first, even when blocks split it into several
        /// paragraphs. A line is flagged as last when it ends the list or a nested block follows
        /// it. Example: [L1, L2, B, L3] marks L1 first, and marks L2 and L3 as last.
        /// </summary>
        public void SetLastLineFirstLineInParagraphFlags()
        {
            if (FormattedElements == null) return;
            int i = 0;
            int n = FormattedElements.size();
            bool first_line_set = false;
            foreach (ibex4.interfaces.IFormattedLineOrBlock o in FormattedElements)
            {
                if (o is FFOLine)
                {
                    var l = (FFOLine)o;
                    if (!first_line_set)
                    {
                        l.IsFirstLineInPara = true;
                        first_line_set = true;
                    }
                    else l.IsFirstLineInPara = false;

                    if ((i + 1) >= n) l.IsLastLineInPara = true;
                    else if (FormattedElements.getAt(i + 1) is FFOLine) l.IsLastLineInPara = false;
                    else l.IsLastLineInPara = true;
                }
                ++i;
            }
        }

        public ibex4.interfaces.IFormattedLineOrBlock firstFormattedElement()
        {
            if (FormattedElements == null || FormattedElements.empty()) return null;
            return FormattedElements.first();
        }

        public ibex4.logical.ObjectWithAttributes getFormattedElementAt(int index)
        {
            // Throws IndexOutOfRangeException when there is no formatted list or the index is past
            // its size.
            if (FormattedElements == null || FormattedElements.size() < index) throw new System.IndexOutOfRangeException();
            return (ibex4.logical.ObjectWithAttributes)FormattedElements[index];
        }

        /// <summary>
        /// True only once the block is completely loaded and the child is its last logical child.
        /// </summary>
        public override bool getShouldBreakAfterOnThisObjectBePromoted(ibex4.logical.ObjectWithAttributes child)
        {
            return getCompletelyLoaded() && _children != null && child == getLastChild();
        }

        /// <summary>
        /// Collects the trailing run of lines after the last nested block, kept in top-to-bottom
        /// order because each line is pushed to the front while walking backwards.
        /// </summary>
        public ExtendedList<object> getLastSetOfLines()
        {
            var results = new ExtendedList<object>();
            if (ExtendedList<ibex4.interfaces.IFormattedLineOrBlock>.empty(FormattedElements)) return results;
            for (int i = FormattedElements.size() - 1; i >= 0; i--)
            {
                object o = FormattedElements.getAt(i);
                if (!(o is FFOLine)) break;
                results.push_front(o);
            }
            return results;
        }

        /// <summary>
        /// Answers only for the final element: returns the element before it when that is a line,
        /// and null in every other case.
        /// </summary>
        public FFOLine getLineBefore(FFOLine current)
        {
            if (FormattedElements == null || FormattedElements.empty()) return null;
            int n = FormattedElements.size();
            if (n < 2) return null;
            if (FormattedElements.last() == current)
            {
                object o = FormattedElements.getAt(n - 2);
                if (o is FFOLine) return (FFOLine)o;
            }
            return null;
        }

        /// <summary>
        /// Each line with no content receives the nodes held in its place_if_empty_list.
        /// </summary>
        public void populateEmptyLines()
        {
            if (FormattedElements == null || FormattedElements.empty()) return;
            foreach (object o in FormattedElements)
            {
                if (o is FFOLine)
                {
                    FFOLine l = (FFOLine)o;
                    if (l.empty() && !ExtendedList<object>.empty(l.place_if_empty_list))
                    {
                        foreach (ibex4.formattingobjects.inline.FInlineLevelNode o1 in new ExtendedList<object>(l.place_if_empty_list))
                            l.push_back(o1);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the logical children from the end, skipping whitespace inlines. Meeting a block
        /// first gives false and meeting a non-whitespace inline gives true. Example: [Block, text,
        /// space] gives true and [text, Block, space] gives false.
        /// </summary>
        public bool getEndsWithInlineElementsWhichWillMakeAnInline()
        {
            if (_children.empty()) return false;
            for (int i = _children.size() - 1; i >= 0; --i)
            {
                ibex4.logical.ObjectWithAttributes o = _children.getAt(i);
                if (o is BlockLevelNode) return false;
                if ((o is ibex4.formattingobjects.inline.FInlineLevelNode) && !((ibex4.formattingobjects.inline.FInlineLevelNode)o).getIsWhitespace()) return true;
            }
            return false;
        }
    }
}
