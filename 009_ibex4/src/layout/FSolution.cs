/*
 * Models the candidate ways of splitting a formatting object across a page as a tree. Each node
 * names the block being split, the child blocks it takes whole, and subsolutions for children it
 * splits further. Scoring runs in two passes: SetScoreFromFullyAcceptedBPD pushes accumulated
 * coverage down the tree, then setScoreToBestOfChildSolutions pulls leaf scores back up, so the
 * first must finish before the second. Keep, position and pruning helpers walk the same tree
 * recursively. The vertical and horizontal subclasses decide during consolidation when a partial
 * split has in fact taken the whole element, and accept lets a visitor walk the result.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;

namespace ibex4.layout {
    /// <summary>
    /// Instances are mutable and shared by reference: scoring, trimming and consolidation all
    /// rewrite fields and SubSolutions in place.
    /// </summary>
    internal abstract class FSolution : IVisitable {
        /// <summary>
        /// Static counter that gives each new instance a sequential id through the initializer of
        /// id.
        /// </summary>
        public static int __id;
        /// <summary>
        /// Block-progression extent reached by this solution; setCumulativeBPD sets it, and
        /// AssignYToMaxOfSubsolutions raises it to the largest value in the subtree.
        /// </summary>
        public int CumulativeBPD;
        private bool _block_is_absolutely_positioned;
        /// <summary>
        /// Number of footnotes credited to this solution by the footnote scoring in
        /// FSolutionEvaluator.
        /// </summary>
        public int footnote_count;
        public int footnotes_attempted;
        public string comment = "";
        /// <summary>
        /// When true the whole block being split is taken on this page: accept visits the block
        /// itself, and consolidation clears any subsolutions.
        /// </summary>
        public bool AcceptEntireElement;
        public bool AcceptNothing;
        public bool at_top_of_page;
        public EBreakType terminating_break_type;
        /// <summary>
        /// Highest-scoring subsolution, chosen by setScoreToBestOfChildSolutions; trim keeps only
        /// this branch when children are stacked.
        /// </summary>
        public FSolution BestChild = null;
        /// <summary>
        /// Coverage score of this node plus that of every ancestor, filled top-down by
        /// SetScoreFromFullyAcceptedBPD.
        /// </summary>
        public int ScoreFromFullyAcceptedAreasIncludingParent = 0;
        /// <summary>
        /// Score used to compare alternatives; for a leaf it equals the accumulated score, and for
        /// an inner node it is derived from its children.
        /// </summary>
        public int ScoreOverall;
        public int id = __id++;
        /// <summary>
        /// Child blocks taken whole, in the order they were added; they are visited before any
        /// subsolution.
        /// </summary>
        public ExtendedList<ObjectWithAttributes> FullyAcceptedBlocksCollection = new ExtendedList<ObjectWithAttributes>();
        public ExtendedList<FSolution> SubSolutions = new ExtendedList<FSolution>();
        public int reduction_in_score_for_orphan_anchors = 0;
        /// <summary>
        /// Keep strength that counts against this solution when it is scored: Strengths.ALWAYS
        /// costs the configured penalty, and any other nonzero value costs 10 points per unit.
        /// </summary>
        public int KeepWithNextOrPrevStrength=0;
        public int KeepWithNextBlocksCount = 0;
        /// <summary>
        /// Number of unmet row spans; each one costs rc.Settings.CoverageBreakPenaltyPerRowspan
        /// while the page is not over-constrained.
        /// </summary>
        public int UnsatisfiedRowspanRequirement = 0;
        protected ObjectWithAttributes _block_being_split;

        public FSolution(ObjectWithAttributes splitee) {
            _block_being_split = splitee;
        }

        /// <summary>
        /// Matches by reference on the block being split and returns the first match, or null if
        /// there is none.
        /// </summary>
        public FSolution getSubsolutionFor(BlockLevelNode node) {
            foreach (FSolution s in SubSolutions) {
                if (s.getBlockBeingSplit() == node) {
                    return s;
                }
            }
            return null;
        }

        public ObjectWithAttributes getBlockBeingSplit() {
            return _block_being_split;
        }

        public void ClearSubSolutions() {
            SubSolutions.clear();
        }

        /// <summary>
        /// Virtual so that ListItemSplittingSolution can reorder a label; push_back also routes
        /// through here.
        /// </summary>
        public virtual void addChild(FSolution child) {
            SubSolutions.push_back(child);
        }

        public void push_back(FSolution s) {
            addChild(s);
        }

        public int getSubSolutionCount() {
            return SubSolutions.Count;
        }

        public bool getChildrenAreVertical() {
            return !getChildrenAreHorizontal();
        }

        /// <summary>
        /// When no block is being split, the children count as vertical.
        /// </summary>
        public bool getChildrenAreHorizontal() {
            return _block_being_split != null && _block_being_split.getHasMoreThanOneBlockHorizontally();
        }

        protected virtual void visitHeaderAndFooter(IVisitor visitor) {
        }

        /// <summary>
        /// Visits either the whole block, or the fully accepted blocks, then any header, then the
        /// partial subsolutions, in that order.
        /// </summary>
        public void accept(IVisitor visitor) {

            if (AcceptEntireElement) {
                if (_block_being_split != null) {
                    ((IVisitable)_block_being_split).accept(visitor);
                }
            } else {
                if (!FullyAcceptedBlocksCollection.empty()) {
                    FullyAcceptedBlocksCollection.accept(visitor);
                }
               
                visitHeaderAndFooter(visitor);

                if (!SubSolutions.empty()) {
                    SubSolutions.accept(visitor);
                }
            }
        }



        public void addFullyAcceptedBlock(ObjectWithAttributes block) {
            FullyAcceptedBlocksCollection.push_back(block);
        }

        /// <summary>
        /// Adds the adapter's first number children, indices 0 to number-1; nothing is added when
        /// number is 0 or the adapter has no children.
        /// </summary>
        public void addFullyAcceptedBlocks(SolutionHelperAdaptor adapter, int number) {
            if (number == 0 || adapter.getChildElementsSize() < 1) {
                return;
            }
            for (int a = 0; a < number; a++) {
                addFullyAcceptedBlock(adapter.getChildElementAt(a));
            }
        }

        public void addFullyAcceptedBlocks(ExtendedList<object> blocks, int number) {
            if (number == 0 || blocks.empty()) {
                return;
            }
            for (int a = 0; a < number; a++) {
                addFullyAcceptedBlock((ObjectWithAttributes)blocks.getAt(a));
            }
        }
        public virtual void consolidate(FSolution parent_solution, FormattingResult result_of_layout) {
        }

        /// <summary>
        /// Follows the last subsolution at each level down to a leaf and returns that leaf's
        /// terminating break type, which is the break at the trailing end of the split.
        /// </summary>
        public EBreakType getLowestBreakType() {
            if (SubSolutions.empty()) {
                return terminating_break_type;
            }
            return SubSolutions.last().getLowestBreakType();
        }

        public void setCumulativeBPD(int value, bool block_is_absolutely_positioned) {
            CumulativeBPD = value;
            _block_is_absolutely_positioned = block_is_absolutely_positioned;
        }

        /// <summary>
        /// Top-down pass in which each node adds its own coverage score to the parent's total and
        /// passes the sum on, so a leaf holds the sum along its whole path. Example: root 400,
        /// child 150 and grandchild 50 give the grandchild 600.
        /// </summary>
        public void SetScoreFromFullyAcceptedBPD(FRenderingContext rc, int real_region_b_p_d, FORegion working_region, int parentFullyAcceptedScore,bool bPageIsOverConstrained) {
            int value = CalculateScoreFromFullyAcceptedBPD(rc, real_region_b_p_d, working_region,bPageIsOverConstrained);
            
            ScoreFromFullyAcceptedAreasIncludingParent = parentFullyAcceptedScore + value;
            if (!SubSolutions.empty()) {
                foreach (FSolution s in SubSolutions) {
                    s.SetScoreFromFullyAcceptedBPD(rc, real_region_b_p_d, working_region, ScoreFromFullyAcceptedAreasIncludingParent,bPageIsOverConstrained);
                }
            }
        }

        /// <summary>
        /// Bottom-up pass that needs SetScoreFromFullyAcceptedBPD to have run first; children are
        /// scored before the parent reads their ScoreOverall.
        /// </summary>
        public void setScoreToBestOfChildSolutions() {
            if (SubSolutions.empty()) {
                ScoreOverall = ScoreFromFullyAcceptedAreasIncludingParent;
                return;
            }
            foreach (FSolution s in SubSolutions) {
                s.setScoreToBestOfChildSolutions();
               
            }
            // Only a strictly greater score replaces the current BestChild, so on a tie the
            // earlier child stays.
            foreach (FSolution kid in SubSolutions) {
                if (BestChild == null) {
                    BestChild = kid;
                    ScoreOverall = kid.ScoreOverall;
                    continue;
                }
                if (kid.ScoreOverall > ScoreOverall) {
                    BestChild = kid;
                    ScoreOverall = kid.ScoreOverall;
                }
            }

            // For stacked children, the node takes its best child's score.
            if (getChildrenAreVertical()) {
                if (BestChild != null) {
                    ScoreOverall = BestChild.ScoreOverall;
                }
                return;
            }
            //Horizontal

            ExtendedMap<object, object>? arrays_of_children = new ExtendedMap<object, object>();
            // Side-by-side subsolutions are grouped by the block they split; a zero-height block
            // that was taken whole is left out of the grouping.
            foreach (FSolution s in SubSolutions) {
                ExtendedList<FSolution> arr = null;
                ObjectWithAttributes owa = s.getBlockBeingSplit();

                if (!(owa.allocation_block_progression_dimension == 0 && s.AcceptEntireElement)) {

                    if (arrays_of_children.ContainsKey(owa)) {
                        arr = (ExtendedList<FSolution>)arrays_of_children.getObject(owa);
                    } else {
                        arr = new ExtendedList<FSolution>();
                        arrays_of_children.setObject(owa, arr);
                    }
                    arr.push_back(s);
                }
            }


            // Each group is sorted ascending so its last entry is that block's best option. The
            // bests are sorted again and the node takes the lowest, so a row scores as its weakest
            // column: cells with bests 700 and 300 give 300. If every child was left out, the
            // maximum from the loop above stays.
            if (arrays_of_children != null) {
                ExtendedList<FSolution>? tops = new ExtendedList<FSolution>();
                foreach (KeyValuePair<object, object> kv in arrays_of_children) {
                    ExtendedList<FSolution> arr = (ExtendedList<FSolution>)kv.Value;
                    arr.Sort(new SolutionComparer());
                    FSolution bottom = arr.last();
                    tops.push_back(bottom);
                }
                tops.Sort(new SolutionComparer());
                bool bFixTopMarginInInlineLists = false;
                // When a list item's label scores below its body, the item takes the body's score
                // instead of the label's.
                if (tops.size() == 2 && tops[0] is ListItemLabelSplittingSolution) {
                    if (tops[1] is ListItemBodySplittingSolution) {
                        bFixTopMarginInInlineLists = true;
                    }
                }
                if (bFixTopMarginInInlineLists) {
                    FSolution lip = tops[1]; // ListItemBody
                    ScoreOverall = lip.ScoreOverall;
                } 
                else if (!tops.empty()) {
                    FSolution s = tops.first();
                    ScoreOverall = s.ScoreOverall;
                }
                
                

            }
           
            
        }

        /// <summary>
        /// Coverage is per mille of working_region's BPD, not of the real_region_height argument,
        /// plus bonuses and minus keep penalties. Example: accepted blocks of 300 and 200 in a
        /// region of 1000 give 500, plus 2 for the block count makes 502, and a keep strength of 2
        /// then subtracts 20, giving 482.
        /// </summary>
        private int CalculateScoreFromFullyAcceptedBPD(FRenderingContext rc, int real_region_height, FORegion working_region, bool bPageIsOverConstrained ) {
            int ret = 0;
            // A normal-flow area taken whole is measured by its own extent rather than by the
            // accepted-block list.
            if (this is NormalFlowReferenceAreaSplittingSolution && this.AcceptEntireElement) {
                ExtendedList<ObjectWithAttributes> temp = new ExtendedList<ObjectWithAttributes>();
                temp.push_back(getBlockBeingSplit());
                ret = FSolutionEvaluator.CalculateCoverageScore(temp, working_region.allocation_block_progression_dimension);
            } else {
                ret = FSolutionEvaluator.CalculateCoverageScore(FullyAcceptedBlocksCollection, working_region.allocation_block_progression_dimension);
            }
            

            // An element taken whole but with no measurable extent still earns the fixed bonus of
            // 10 points.
            if ((this.AcceptEntireElement) && ret == 0) {
                ret += FSolutionEvaluator.FULLY_ACCEPTANCE_OF_EMPTY_ELEMENT_BONUS;
            }
            // Adds one point per accepted block, which separates equal coverages.
            ret += FullyAcceptedBlocksCollection.size();
            
            // ChooseBest rescores with this flag set when no option is workable, and that drops
            // all keep and rowspan penalties.
            if (!bPageIsOverConstrained) {
                if (KeepWithNextOrPrevStrength == Strengths.ALWAYS) {
                    ret -= rc.Settings.CoverageBreakPenaltyAlways;

                } else if (KeepWithNextOrPrevStrength != 0) {
                    ret -= KeepWithNextOrPrevStrength * FSolutionEvaluator.COVERAGE_BREAK_PENALTY_PER_STRENGTH;
                }

                if (KeepWithNextBlocksCount > 0) {
                    ret -= KeepWithNextBlocksCount * FSolutionEvaluator.COVERAGE_BREAK_PENALTY_PER_STRENGTH;
                }

                if (UnsatisfiedRowspanRequirement > 0) {
                    ret -= (UnsatisfiedRowspanRequirement * rc.Settings.CoverageBreakPenaltyPerRowspan);
                }
            }
            return ret;
        }

        /// <summary>
        /// Depth-first: a parent takes the largest child strength only when every child has a
        /// positive strength, and otherwise keeps its own. Example: children with 2 and 3 give 3,
        /// while children with 2 and 0 leave the parent unchanged.
        /// </summary>
        public void PromoteKeepValuesFromSubsolutionsIfAll() {
            if (SubSolutions.Count == 0) {
                return;
            }
            int children_with_keep = 0;
            int max_keep = 0;
            foreach (FSolution s in SubSolutions) {
                s.PromoteKeepValuesFromSubsolutionsIfAll();
                max_keep = Math.Max(max_keep, s.KeepWithNextOrPrevStrength);
                if (s.KeepWithNextOrPrevStrength > 0) {
                    children_with_keep++;
                }
            }
            if (children_with_keep == SubSolutions.Count) {
                KeepWithNextOrPrevStrength = max_keep;
            }
        }

        /// <summary>
        /// Depth-first: the node ends with the largest strength found anywhere in its subtree, its
        /// own included.
        /// </summary>
        public void PromoteKeepValuesFromSubsolutionsIfAny() {
            int max_keep = KeepWithNextOrPrevStrength;
            foreach (FSolution s in SubSolutions) {
                s.PromoteKeepValuesFromSubsolutionsIfAny();
                max_keep = Math.Max(s.KeepWithNextOrPrevStrength, max_keep);
            }
            KeepWithNextOrPrevStrength = max_keep;
        }

        /// <summary>
        /// Depth-first: each node's CumulativeBPD becomes the largest value in its subtree.
        /// </summary>
        public void AssignYToMaxOfSubsolutions() {
            int max_y = CumulativeBPD;
            foreach (FSolution s in SubSolutions) {
                s.AssignYToMaxOfSubsolutions();
                max_y = Math.Max(s.CumulativeBPD, max_y);
            }
            CumulativeBPD = max_y;
        }

        /// <summary>
        /// Depth-first pruning. The recursive call resets to 0 the strength of any child that has
        /// subsolutions of its own, so only childless subsolutions with a positive strength are
        /// removed here; the node then clears its own strength.
        /// </summary>
        public void DeleteSubsolutionsWithKeeps() {
            if (SubSolutions.Count == 0) {
                return;
            }
            foreach (FSolution s in SubSolutions) {
                s.DeleteSubsolutionsWithKeeps();
            }
            
            ExtendedList<FSolution> arr = new ExtendedList<FSolution>();
            foreach (FSolution s in SubSolutions) {
                if (s.KeepWithNextOrPrevStrength <= 0) {
                    arr.Add(s);
                }
            }
            SubSolutions.Clear();
            SubSolutions.AddRange(arr);
            KeepWithNextOrPrevStrength = 0;
        }
    }

    internal class RegionSplittingSolution : VerticalChildrenSolution {
        public RegionSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }

       
    }
    internal class BlockWithBlockChildrenSplittingSolution : VerticalChildrenSolution {
        public BlockWithBlockChildrenSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class TableBodySplittingSolution : BlockSplittingSolution {
        public TableBodySplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    /// <summary>
    /// Uses the horizontal consolidation rule, which counts all children of the row rather than
    /// only vertical ones.
    /// </summary>
    internal class TableRowSplittingSolution : HorizontalChildrenSolution {
        public TableRowSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class TableSplittingSolution : BlockSplittingSolution {
        public TableSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }

        /// <summary>
        /// Because of the visiting order in accept, the fixed header is visited after the fully
        /// accepted blocks and before the subsolutions.
        /// </summary>
        protected override void visitHeaderAndFooter(IVisitor visitor) {
            ObjectWithAttributes owa = getBlockBeingSplit();
            if (owa is FOTableWithFixedHeaders) {
                FOTableHeader header = ((FOTableWithFixedHeaders)owa).getHeader();
                if (header != null) {
                    header.accept(visitor);
                }
            }
            base.visitHeaderAndFooter(visitor);
        }
    }

    internal class TableCaptionSplittingSolution : BlockSplittingSolution {
        public TableCaptionSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class BlockSplittingSolution : VerticalChildrenSolution {
        public BlockSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class TableCellSplittingSolution : BlockWithBlockChildrenSplittingSolution {
        public TableCellSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class ListBlockSplittingSolution : BlockWithBlockChildrenSplittingSolution {
        public ListBlockSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class ListItemSplittingSolution : HorizontalChildrenSolution {
        public ListItemSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
        /// <summary>
        /// A label added when exactly one child is already present goes to the front; in every
        /// other case children are appended in arrival order.
        /// </summary>
        public override void addChild(FSolution child) {
            if (child is ListItemLabelSplittingSolution) {
                if (getSubSolutionCount() == 1) {
                    this.SubSolutions.Insert(0, child);
                    return;
                }
            }
            base.addChild(child);
        }
    }

    internal class ListItemLabelSplittingSolution : BlockWithBlockChildrenSplittingSolution {
        public ListItemLabelSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    /// <summary>
    /// Derives from FSolution directly, so consolidate is the base no-op: this node is not marked
    /// whole by consolidation, and its subsolutions are not consolidated through it.
    /// </summary>
    internal class SpanReferenceAreaSplittingSolution : FSolution {
        public SpanReferenceAreaSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    /// <summary>
    /// The only type whose whole acceptance is scored by the area's own BPD in
    /// CalculateScoreFromFullyAcceptedBPD.
    /// </summary>
    internal class NormalFlowReferenceAreaSplittingSolution : BlockSplittingSolution {
        public NormalFlowReferenceAreaSplittingSolution(NormalFlowReferenceArea splitee)
            : base(splitee) {
        }
    }


    internal class TableAndCaptionSplittingSolution : BlockSplittingSolution {
        public TableAndCaptionSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class BlockContainerSplittingSolution : BlockSplittingSolution {
        public BlockContainerSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class ListItemBodySplittingSolution : BlockWithBlockChildrenSplittingSolution {
        public ListItemBodySplittingSolution(ObjectWithAttributes splitee) : base(splitee) {
        }
    }

    internal class FootnoteBodySplittingSolution : BlockWithBlockChildrenSplittingSolution {
        public FootnoteBodySplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }

    internal class FootnoteSplittingSolution : BlockWithBlockChildrenSplittingSolution {
        public FootnoteSplittingSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }
    }


    internal abstract class VerticalChildrenSolution : FSolution {
        public VerticalChildrenSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }

        /// <summary>
        /// Works bottom-up: it decides whether the partial split actually covers every vertical
        /// child, and otherwise folds a finished child into the accepted list.
        /// </summary>
        public override void consolidate(FSolution parent_solution, FormattingResult result_of_layout) {
            if (AcceptEntireElement) {
                return;
            }
            // Stays -1 when the block does not report vertical children; no count can then match,
            // so the element is not marked whole here.
            int fo_countOfBlocks = -1;
            ObjectWithAttributes owa = getBlockBeingSplit();
            bool bCheckBreakType = true;

            if (owa!=null) {
                
                // A normal-flow area whose layout overflowed or ended in a break keeps its partial
                // form, even when all of its children were accepted.
                if (owa is NormalFlowReferenceArea && result_of_layout != null) {
                    if (result_of_layout.overflow == true || result_of_layout.terminating_break_type != 0) {
                        bCheckBreakType = false;
                    }
                }

                if (owa is BlockLevelNode && owa is IHasVerticalChildren) {
                    fo_countOfBlocks = ((IHasVerticalChildren)owa).getCountOfVerticalChildren();
                }
            }
            // Without subsolutions, the element is whole once every vertical child is in the
            // accepted list.
            if (getSubSolutionCount() == 0) {
                if (FullyAcceptedBlocksCollection.size() == fo_countOfBlocks) {
                    if (bCheckBreakType==true) {
                        AcceptEntireElement = true;
                    }
                }
            } else {
                // Children are consolidated first so that their AcceptEntireElement values are
                // final before this node tests them.
                foreach (FSolution s in SubSolutions) {
                    s.consolidate(this, result_of_layout);
                }
                
                
                bool bAllKidsAccepted = true;
                foreach (FSolution s in SubSolutions) {
                    if (!s.AcceptEntireElement) {
                        bAllKidsAccepted = false;
                        break;
                    }
                }
                // The element is whole when every subsolution is whole and the accepted blocks
                // plus one complete the count. Example: with 4 children, 3 accepted and a last
                // child that consolidated to whole give 3 + 1 = 4.
                if (bAllKidsAccepted && owa != null && FullyAcceptedBlocksCollection.size() + 1 == fo_countOfBlocks) { 
                    if (bCheckBreakType == true) {
                        AcceptEntireElement = true;
                    }
                } 
            }

            // A whole element is visited as itself, so its subsolutions are dropped.
            if (AcceptEntireElement) {
                ClearSubSolutions();
                return;
            }
            
            {
                int count = this.getSubSolutionCount();
                // A single child taken whole moves into the accepted list even if that does not
                // complete the element, and the completion test is then repeated.
                if (count == 1) {
                    FSolution child = SubSolutions.getAt(0);

                    if (child.AcceptEntireElement) {
                        ClearSubSolutions();
                        FullyAcceptedBlocksCollection.push_back(child.getBlockBeingSplit());
                        
                        if (FullyAcceptedBlocksCollection.size() == fo_countOfBlocks) { 
                            if (bCheckBreakType == true) {
                                AcceptEntireElement = true;
                            }
                        }
                    }
                } else if (count > 1) {
                    // With several children, only the trailing one can be folded in, and only when
                    // that completes the element. Otherwise all stay as subsolutions so that their
                    // order is kept.
                    FSolution child = SubSolutions.last();
                    if (child.AcceptEntireElement && FullyAcceptedBlocksCollection.size() + 1 == fo_countOfBlocks && bCheckBreakType == true) {
                        SubSolutions.remove_last();
                        FullyAcceptedBlocksCollection.push_back(child.getBlockBeingSplit());
                        if (FullyAcceptedBlocksCollection.size() == fo_countOfBlocks) { 
                            if (bCheckBreakType == true) {
                                AcceptEntireElement = true;
                            }
                        }
                    }
                }
            }
            
        }
    }

    internal abstract class HorizontalChildrenSolution : FSolution {
        public HorizontalChildrenSolution(ObjectWithAttributes splitee)
            : base(splitee) {
        }

        

        public override void consolidate(FSolution parent_solution, FormattingResult result_of_layout) {
            if (AcceptEntireElement) {
                return;
            }
            // Counts all children, not only vertical ones, and stays -1 when the block does not
            // report them.
            int fo_countOfBlocks = -1;

            ObjectWithAttributes owa = getBlockBeingSplit();
            if (owa != null && owa is BlockLevelNode) {

                BlockLevelNode test = (BlockLevelNode)owa;
                if (test is IHasChildren) {
                    fo_countOfBlocks = ((IHasChildren)test).getCountOfChildren();
                }
            }

            if (getSubSolutionCount() == 0) {
                return;
            }

            foreach (FSolution s in SubSolutions) {
                s.consolidate(this, result_of_layout);
            }
            bool bAllKidsAccepted = true;
            foreach (FSolution s in SubSolutions) {
                if (!s.AcceptEntireElement) {
                    bAllKidsAccepted = false;
                    break;
                }
            }
            // The element is whole only with one wholly accepted subsolution per child, and there
            // is no break-type check. Example: a row of 3 cells needs 3 whole subsolutions; with
            // no subsolutions the method returns earlier and leaves it partial.
            if (bAllKidsAccepted && SubSolutions.size() == fo_countOfBlocks) {
                AcceptEntireElement = true;
            }
        }
    }
}
