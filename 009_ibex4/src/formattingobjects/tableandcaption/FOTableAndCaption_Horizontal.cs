/*
 * Lays out the four placements of a caption relative to its table. Before and After stack the
 * parts through the vertical base and pass each part a running offset down the page. Start and End
 * place both parts at offset 0 and adjust end encroachment and left-edge offsets so the parts sit
 * side by side. The horizontal base makes the node as tall as the taller part, because both parts
 * share one band of the page. Each placement hands partial-solution search and splitting to
 * SolutionHelper through its own adaptor, using the vertical or the horizontal helper to match how
 * the parts are arranged.
 */
using ibex4.layout;
using ibex4.regions;
using ibex4.renderer;
using ibex4.collections;
using ibex4.utils.columnwidthcalcs;

using System;
using System.Collections;

namespace ibex4.formattingobjects.tableandcaption
{
    /// <summary>
    /// Base for caption or table side by side 
    /// </summary>
    internal abstract class FOTableAndCaption_Horizontal : FOTableAndCaption
    {
        public FOTableAndCaption_Horizontal(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// Rebuilds the height from borders and padding plus the taller part, with each part
        /// counted together with its space-before and space-after. For example, 2000 of borders and
        /// padding, a caption of 30000 with 1000 of spacing and a table of 50000 with 2000 of
        /// spacing give 2000 + max(31000, 52000) = 54000.
        /// </summary>
        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {
            // Starting again from borders and padding discards the earlier total, so a repeated
            // call does not add the parts twice.
            allocation_block_progression_dimension = getBordersAndPaddingBlockProgressionDimension();

            int caption_bpd = 0;
            int table_bpd   = 0;

            if (m_caption != null)
            {
                caption_bpd += m_caption.space_before;
                caption_bpd += m_caption.space_after;
                caption_bpd += m_caption.allocation_block_progression_dimension;
            }

            if (m_table != null)
            {
                table_bpd += m_table.space_before;
                table_bpd += m_table.space_after;
                table_bpd += m_table.allocation_block_progression_dimension;
            }

            // The parts share one band down the page, so only the taller one sets the height; each
            // part's spacing is counted in full within its own total.
            allocation_block_progression_dimension += Math.Max(caption_bpd, table_bpd);

            setBlockProgressionDimensionIfSpecified(false);
        }

        /// <summary>
        /// Returning true makes PerformPostLayoutExpansionAndAlignment stretch both parts to the
        /// same height.
        /// </summary>
        public override bool getHasMoreThanOneBlockHorizontally()
        {
            return true;
        }
    }

    /// <summary>
    /// Caption above table
    /// </summary>
    internal sealed class FOTableAndCaption_Before : FOTableAndCaption_Vertical
    {
        public FOTableAndCaption_Before(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// The caption goes first at offset 0 and the table goes below it. The table's offset is
        /// the caption's height plus its resolved spacing; for example, a caption of 12000 with
        /// space-before 2000 and space-after 3000 puts the table at 17000.
        /// </summary>
        public override bool positionChildElementsImpl(FRenderingContext  rc,
                                                       AreaStack          stack, 
                                                       int                bpd_limit, 
                                                       bool               discardOverflow, 
                                                       Spacing            spacing,
                                                       int                current_column_number_zerobased)
        {
            int cumulativeBlockProgressionDimension = 0;
                
            if (m_caption != null)
            {
                positionTableOrCaption(rc, m_caption, stack, bpd_limit, 
                                       discardOverflow, spacing, cumulativeBlockProgressionDimension, 
                                       current_column_number_zerobased);

                cumulativeBlockProgressionDimension += m_caption.allocation_block_progression_dimension +
                                                       m_caption.space_before                          +
                                                       m_caption.space_after;
            }

            if (m_table   != null)
            {
                positionTableOrCaption(rc, m_table, stack, bpd_limit, discardOverflow, 
                                       spacing, cumulativeBlockProgressionDimension, current_column_number_zerobased);
            }

            // The node's own height is recomputed from the placed parts, which for the vertical
            // base is their stacked sum.
            recalculateOwnBlockProgressionDimension(rc);

            return true;
        }

        /// <summary>
        /// Uses the vertical helper because the parts are stacked, with an adaptor specific to the
        /// caption-before order.
        /// </summary>
        public override void GetPartialSolutionsImpl(FRenderingContext     rc,
                                                     AreaStack             stack,
                                                     FSolution             sol,
                                                     ibex4.utils.GetAreaContext context,
                                                     int                   current_column_number)
        {
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_Before(this);
            SolutionHelper        sh      = new SolutionHelper();
                
            sh.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context, adaptor, current_column_number);
        }

        /// <summary>
        /// A fresh adaptor and helper are built on each call, so nothing is carried over from the
        /// partial-solution search.
        /// </summary>
        public override BlockLevelNode splitImpl(FRenderingContext         rc, 
                                                 AreaStack                 stack,
                                                 FORegion                  region,  
                                                 FSolution                 best, 
                                                 ExtendedList<object> regionUnpositionedBlocks,
                                                 int                       current_column_number)
        {
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_Before(this);
            SolutionHelper        sh      = new SolutionHelper();

            return sh.splitForVerticalLayout(rc, stack, region,  best, adaptor, regionUnpositionedBlocks, 
                                             current_column_number);
        }

        /// <summary>
        /// Auto data comes from the table alone and ignores the caption; with no table there is
        /// none.
        /// </summary>
        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            if (m_table != null) 
            {
                return m_table.getCalculateAutoData(rc, depth);
            }
            else 
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Caption below table
    /// </summary>
    internal sealed class FOTableAndCaption_After : FOTableAndCaption_Vertical
    {
        public FOTableAndCaption_After(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// Mirror of the caption-before order: the table goes first at offset 0, and the caption
        /// follows at the table's height plus the table's resolved spacing.
        /// </summary>
        public override bool positionChildElementsImpl(FRenderingContext  rc,
                                                       AreaStack          stack, 
                                                       int                bpd_limit, 
                                                       bool               discardOverflow, 
                                                       Spacing            spacing,
                                                       int                current_column_number_zerobased)
        {
            int cumulativeBlockProgressionDimension = 0;
                
            if (m_table   != null)
            {
                positionTableOrCaption(rc, m_table, stack, bpd_limit, discardOverflow,
                                       spacing, cumulativeBlockProgressionDimension, current_column_number_zerobased);
                    
                cumulativeBlockProgressionDimension += m_table.allocation_block_progression_dimension +
                                                       m_table.space_before                          +
                                                       m_table.space_after;
            }

            if (m_caption != null)
            {
                positionTableOrCaption(rc, m_caption, stack, bpd_limit, discardOverflow, 
                                       spacing, cumulativeBlockProgressionDimension, 
                                       current_column_number_zerobased);
            }

            recalculateOwnBlockProgressionDimension(rc);

            return true;
        }

        public override void GetPartialSolutionsImpl(FRenderingContext     rc,
                                                     AreaStack             stack,
                                                     FSolution             sol, 
                                                     ibex4.utils.GetAreaContext context,
                                                     int                   current_column_number)
        {
            // Uses the same vertical helper as the caption-before case, but with an adaptor for
            // the table-then-caption order.
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_After(this);
            SolutionHelper        sh      = new SolutionHelper();

            sh.CreatePartialSolutionsForVerticalLayout(rc, stack, sol, context,  adaptor, current_column_number);
        }

        /// <summary>
        /// Splitting goes through the same vertical helper and the same table-then-caption adaptor.
        /// </summary>
        public override BlockLevelNode splitImpl(FRenderingContext     rc,
                                                 AreaStack             stack,
                                                 FORegion              region,  
                                                 FSolution             best, 
                                                 ExtendedList<object> regionUnpositionedBlocks,
                                                 int                   current_column_number)
        {
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_After(this);
            SolutionHelper        sh      = new SolutionHelper();

            return sh.splitForVerticalLayout(rc, stack, region,  best, adaptor, regionUnpositionedBlocks, 
                                             current_column_number);
        }
    }

    /// <summary>
    /// Caption to left of table
    /// </summary>
    internal sealed class FOTableAndCaption_Start : FOTableAndCaption_Horizontal, IEnumerable
    {
        public FOTableAndCaption_Start(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// Enumerates the parts in visual order, caption first and then table.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ExtendedList<object>.make2ObjectList(m_caption, m_table).GetEnumerator();
        }

        public override bool positionChildElementsImpl(FRenderingContext  rc,
                                                       AreaStack          stack, 
                                                       int                bpd_limit, 
                                                       bool               discardOverflow, 
                                                       Spacing            spacing,
                                                       int                current_column_number_zerobased)
        {
            // Called for its effect: a caption with no inline-progression-dimension of its own is
            // given the default percentage here, before it is laid out.
            getCaptionWidth(rc);

            if (m_caption != null)
            {
                // Both parts start at offset 0 down the page, because they sit side by side.
                positionTableOrCaption(rc, m_caption, stack, bpd_limit, discardOverflow, 
                                       spacing, 0, current_column_number_zerobased);
            }

            if (m_table   != null)
            {
                if (m_caption != null)
                {
                    // The caption's laid-out width is recorded as the table's end encroachment
                    // before the table is positioned, so the value reflects the caption as already
                    // placed.
                    m_table.end_encroachment = m_caption.allocation_ipd;
                }
                    
                positionTableOrCaption(rc, m_table, stack, bpd_limit, discardOverflow, 
                                       spacing, 0, current_column_number_zerobased);

                if (m_caption != null)
                {
                    // Moves the table right past the caption; for example, a caption 25000 wide
                    // moves the table's left edge from 0 to 25000.
                    m_table.allocation_offset_left_edge += m_caption.allocation_ipd;
                }
            }

            // The height becomes that of the taller part, under the horizontal base's rule.
            recalculateOwnBlockProgressionDimension(rc);

            return true;
        }

        public override void GetPartialSolutionsImpl(FRenderingContext     rc,
                                                     AreaStack             stack,
                                                     FSolution             sol, 
                                                     ibex4.utils.GetAreaContext context,
                                                     int                   current_column_number)
        {
            // Side-by-side placement uses the horizontal helper, with an adaptor for the
            // caption-then-table order.
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_Start(this);
            SolutionHelper        sh      = new SolutionHelper();
                
            sh.createPartialSolutionsForHorizontalLayout(rc, stack, sol, context, adaptor, current_column_number);
        }

        public override BlockLevelNode splitImpl(FRenderingContext         rc,
                                                 AreaStack                 stack,
                                                 FORegion                  region,  
                                                 FSolution                 best, 
                                                 ExtendedList<object> regionUnpositionedBlocks,
                                                 int                       current_column_number)
        {
            // Splitting uses the same horizontal helper and the same adaptor as the
            // partial-solution search.
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_Start(this);
            SolutionHelper        sh      = new SolutionHelper();
                
            return sh.splitForHorizontalLayout(rc, stack, region, best, adaptor, 
                                               regionUnpositionedBlocks, current_column_number);
        }

        /// <summary>
        /// As in the caption-before case, auto data comes only from the table.
        /// </summary>
        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            if (m_table != null) 
            {
                return m_table.getCalculateAutoData(rc, depth);
            }
            else 
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Caption to right of table
    /// </summary>
    internal sealed class FOTableAndCaption_End : FOTableAndCaption_Horizontal, IEnumerable
    {
        public FOTableAndCaption_End(FRenderingContext rc) : base(rc) {}

        /// <summary>
        /// Enumerates the table first and then the caption, the reverse of the Start order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ExtendedList<object>.make2ObjectList(m_table, m_caption).GetEnumerator();
        }

        public override bool positionChildElementsImpl(FRenderingContext  rc,
                                                       AreaStack          stack, 
                                                       int                bpd_limit, 
                                                       bool               discardOverflow, 
                                                       Spacing            spacing,
                                                       int                current_column_number_zerobased)
        {
            // The caption width is needed before the caption is placed, because the table is
            // positioned first and receives that width as its end encroachment; with no caption
            // the width is 0.
            int captionWidth     = getCaptionWidth(rc);

            if (m_table   != null)
            {
                m_table.end_encroachment = captionWidth;
                positionTableOrCaption(rc, m_table, stack, bpd_limit, discardOverflow, 
                                       spacing, 0, current_column_number_zerobased);
            }

            if (m_caption != null)
            {
                // The caption's end encroachment is set from the table's laid-out width, and its
                // left edge then moves past the table; for example, a table 70000 wide puts the
                // caption's left edge at 70000.
                m_caption.end_encroachment = m_table.allocation_ipd;
                positionTableOrCaption(rc, m_caption, stack, bpd_limit, discardOverflow, 
                                       spacing, 0, current_column_number_zerobased);
                    
                m_caption.allocation_offset_left_edge += m_table.allocation_ipd; // get under table
            }

            recalculateOwnBlockProgressionDimension(rc);

            return true;
        }

        public override void GetPartialSolutionsImpl(FRenderingContext     rc,
                                                     AreaStack             stack,
                                                     FSolution             sol,
                                                     ibex4.utils.GetAreaContext context,
                                                     int                   current_column_number)
        {
            // The End adaptor reports the table at index 0 and the caption at index 1, which
            // matches this layout.
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_End(this);
            SolutionHelper        sh      = new SolutionHelper();
                
            sh.createPartialSolutionsForHorizontalLayout(rc, stack, sol, context, adaptor, current_column_number);
        }

        public override BlockLevelNode splitImpl(FRenderingContext         rc,
                                                 AreaStack                 stack,
                                                 FORegion                  region,  
                                                 FSolution                 best, 
                                                 ExtendedList<object> regionUnpositionedBlocks,
                                                 int                       current_column_number)
        {
            SolutionHelperAdaptor adaptor = new SolutionHelperAdaptor_FOTableAndCaption_End(this);
            SolutionHelper        sh      = new SolutionHelper();
                
            return sh.splitForHorizontalLayout(rc, stack, region, best, adaptor, 
                                               regionUnpositionedBlocks, current_column_number);
        }
    }
}
