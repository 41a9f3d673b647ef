/*
 * Holds a table and an optional caption as one block-level node and supplies the layout steps that
 * the placement subclasses share. A subclass positions the parts through positionTableOrCaption,
 * which resolves each part's space-before from a Spacing shared between the parts and then lays
 * out that part's own children; the caption width comes from getCaptionWidth. After layout,
 * PerformPostLayoutExpansionAndAlignment makes both parts equally tall when they sit side by side,
 * then shifts any narrower part for right or centre alignment. Splitting down the page considers
 * only the table, and a node without a table reports itself empty.
 */
using ibex4.layout;
using ibex4.renderer;
using ibex4.regions;
using ibex4.logical;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.utils.columnwidthcalcs;
using ibex4.destinations.pdf.writers;
using ibex4.collections;
using ibex4.formattingobjects.tables;

using System;
using System.Collections;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// Logical representation of a table together with its caption
    /// </summary>
    internal abstract class FOTableAndCaption : BlockLevelNode, ICloneable, IPDFWritable, SupportsPartialSolutions
    {
        /// <summary>
        /// Either part may be null; setCaption and setTable make this node the part's parent, and
        /// size counts only the parts that are present.
        /// </summary>
        protected FOTableCaption m_caption;
        protected FOTable        m_table;

        public FOTableAndCaption(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// Copies each part in depth and points the copy's parent at the new clone, so the clone
        /// never shares a caption or table with the original and never reparents the original's
        /// parts.
        /// </summary>
        public override object Clone()
        {
            FOTableAndCaption cl = (FOTableAndCaption)base.Clone();
                
            if (m_caption != null)
            {
                cl.m_caption = (FOTableCaption)m_caption.Clone();
                cl.m_caption.setParent(cl);
            }

            if (m_table != null)
            {
                cl.m_table   = (FOTable)m_table.Clone();
                cl.m_table.setParent(cl);
            }

            return cl;
        }

        /// <summary>
        /// Counts the parts present, so the result is 0, 1 or 2.
        /// </summary>
        public int size()
        {
            int size = 0;
                
            if (m_caption != null) { ++size; }
            if (m_table   != null) { ++size; }
                
            return size;
        }

        public FOTableCaption getCaption()
        {
            return m_caption;
        }

        public FOTable getTable()
        {
            return m_table;
        }

        public void setCaption(FOTableCaption caption)
        {
            m_caption = caption;

            // A null part is stored as it is; only a real part is reparented.
            if (m_caption != null)
            {
                m_caption.setParent(this);
            }
        }

        public void setTable(FOTable table)
        {
            m_table = table;

            if (m_table != null)
            {
                m_table.setParent(this);
            }
        }

        public override String getDescriptionForErrorMessages()
        {
            return "table-and-caption";
        }

        /// <summary>
        /// Common code for positioning of the table or the caption - because the two parts
        /// contain simply block level objects.
        /// </summary>
        /// <param name="rc"></param>
        /// <param name="table_or_caption"></param>
        /// <param name="stack"></param>
        /// <param name="bpd_limit"></param>
        /// <param name="discardOverflow"></param>
        /// <param name="spacing"></param>
        /// <param name="cumulativeBlockProgressionDimension"></param>
        /// <param name="current_column_number_zerobased"></param>
        protected void positionTableOrCaption(FRenderingContext  rc,
                                              BlockLevelNode     table_or_caption,
                                              AreaStack          stack, 
                                              int                bpd_limit, 
                                              bool               discardOverflow, 
                                              Spacing            spacing,
                                              int                cumulativeBlockProgressionDimension,
                                              int                current_column_number_zerobased)
        {
            // A missing part takes no space and leaves the shared Spacing untouched.
            if (table_or_caption == null) { return; }

            // Resolves this part's space-before against what the shared Spacing already holds,
            // such as the previous part's space-after; the cumulative offsets in the subclasses
            // add up this resolved value.
            spacing.update(null, table_or_caption, true);
            table_or_caption.space_before = spacing.getResolvedSpace();
                
            // Places the part at the given offset down the container; the side-by-side layouts
            // pass 0 for both parts.
            LayoutManager.PositionChildBlock(rc, 
                                             stack, 
                                             table_or_caption, 
                                             cumulativeBlockProgressionDimension, 
                                             current_column_number_zerobased);
                
            // The part's own children are laid out with a child Spacing and with the part's own
            // block-progression limit and overflow rule, rather than the bpd_limit and
            // discardOverflow passed here.
            Spacing spacing2_container = spacing.spawnChild(table_or_caption);
            table_or_caption.positionChildBlocks(rc, 
                                                 stack, 
                                                 table_or_caption.getBlockProgressionDimensionLimit(),
                                                 table_or_caption.getDiscardOverflow(rc),
                                                 spacing2_container,
                                                 current_column_number_zerobased);
            // Carries the last child's space-after out to the shared Spacing, so it is resolved
            // against the next part's space-before.
            spacing.absorbSpaceAfterFromLastChild(rc, spacing2_container, table_or_caption);
        }

        /// <summary>
        /// Caption and table may need expanding to fill extra space, just like normal blocks
        /// </summary>
        private void expandPartsTableAndCaptionHeight()
        {
            // Height available inside this node's borders and padding; for example, an allocation
            // of 60000 with 4000 of borders and padding leaves 56000 for each part.
            int bpdAvailable = allocation_block_progression_dimension - getBordersAndPaddingBlockProgressionDimension();
                
            // Caption height allocated should match the height of the table, whichever that is, or vice-versa
            if (getHasMoreThanOneBlockHorizontally())
            {
                if (m_caption != null)
                {
                    // The expansion is reset before each part is stretched to the full available
                    // height, so caption and table end up equally tall.
                    m_caption.ExpansionOfSmallContentToRowHeight = 0;
                    m_caption.ExpandInRowBPDTo(bpdAvailable);
                }

                if (m_table != null)
                {
                    m_table.ExpansionOfSmallContentToRowHeight = 0;
                    m_table.ExpandInRowBPDTo(bpdAvailable);
                }
            }
        }


        public override void PerformPostLayoutExpansionAndAlignment(FRenderingContext rc)
        {
            applyAnyRelativePositioning();

            String       horizonal_alignment = getTextAlignConsideringWritingMode();
            EHorizontal  alignment           = HorizontalAlignment.Translate(rc, this, horizonal_alignment);
                
            int   ipd = content_ipd;

            // Heights are equalised before any shifting, and only side-by-side layouts stretch
            // their parts.
            if (getHasMoreThanOneBlockHorizontally())
            {
                expandPartsTableAndCaptionHeight();
            }

            if (m_caption != null)
            {
                // Spare width beside the caption. For example, a content width of 100000 and a
                // caption of 60000 give 40000, which moves the caption 40000 for right alignment,
                // 20000 for centre, and not at all otherwise. Nothing moves when the caption is as
                // wide as the content or wider.
                int necessary_correction = ipd - m_caption.allocation_ipd;

                if (necessary_correction > 0)
                {
                    if (alignment == EHorizontal.Right)
                    {
                        m_caption.offsetObject(necessary_correction, 0);
                    }
                    else if (alignment == EHorizontal.Center)
                    {
                        m_caption.offsetObject(necessary_correction/2, 0);
                    }
                }

                // The caption runs its own post-layout pass after it has been moved.
                m_caption.PerformPostLayoutExpansionAndAlignment(rc);
            }

            if (m_table != null)
            {
                // Same alignment rule as for the caption, measured against the table's own width.
                int necessary_correction = ipd - m_table.allocation_ipd;

                if (necessary_correction > 0)
                {
                    if (alignment == EHorizontal.Right)
                    {
                        m_table.offsetObject(necessary_correction, 0);
                    }
                    else if (alignment == EHorizontal.Center)
                    {
                        m_table.offsetObject(necessary_correction/2, 0);
                    }
                }
                    
                m_table.PerformPostLayoutExpansionAndAlignment(rc);
            }
        }

        public IPDFWriter getWriter()
        {
            return new TableAndCaptionWriter();
        }

        /// <summary>
        /// Only the table is offered as a child that can split down the page; with no table there
        /// is nothing to split, and null is returned.
        /// </summary>
        protected override IEnumerable getChildrenDownPageForSplitting()
        {
            if (m_table == null) { return null; }
            return ExtendedList<object>.make1ObjectList(m_table);
        }

        /// <summary>
        /// A caption alone does not count as content.
        /// </summary>
        public override bool empty()
        {
            return m_table == null;
        }

        /// <summary>
        /// Returns the caption's inline-progression-dimension optimum as a length from getMps, or 0
        /// when there is no caption. When the caption sets no width of its own, the default
        /// percentage from the rendering settings is first written into the caption.
        /// </summary>
        protected int getCaptionWidth(FRenderingContext rc)
        {
            if (m_caption == null) { return 0; }

            string insert = rc.Settings.TableCaptionDefaultWidthPercentage;

            if (m_caption.GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION))
            {
                // 15.02.06 - if not overridden by table, then must be width chosen by caption
                return m_caption.get(Ids.INLINE_PROGRESSION_DIMENSION).get(Ids.OPTIMUM).getMps(m_caption);
            }
            else
            {
                // The percentage is resolved against this node rather than the caption, so the
                // caption's width follows the width of the whole table-and-caption.
                m_caption.createCompoundProperty("inline-progression-dimension.optimum", insert);
                return m_caption.get(Ids.INLINE_PROGRESSION_DIMENSION).get(Ids.OPTIMUM).getMps(this); // can only be table which determines width here
            }
        }

        public override void accept(IVisitor visitor)
        {
            // Visits this node before its parts, caption first and then table, and skips the parts
            // once the visitor reports it has finished; pop runs either way to balance the push.
            visitor.push(this);
            visitor.visit(this);
            if (!visitor.getFinished()) 
            {
                if (m_caption != null) { m_caption.accept(visitor); }
                if (m_table   != null) { m_table.accept(visitor);   }
            }
            visitor.pop();
        }

        public override object getHorizontalChildrenWhichWouldNeedToSplitForThisToSplit()
        {
            return getChildrenDownPageForSplitting();
        }

        /// <summary>
        /// Whether a break-after on a part moves up to this node depends only on whether this node
        /// is completely loaded, not on which child asks.
        /// </summary>
        public override bool getShouldBreakAfterOnThisObjectBePromoted(ObjectWithAttributes child)
        {
            return getCompletelyLoaded();
        }

        /// <summary>
        /// No auto data at this level; the Before and Start placements override this to ask the
        /// table.
        /// </summary>
        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            return null;
        }
    }
}
