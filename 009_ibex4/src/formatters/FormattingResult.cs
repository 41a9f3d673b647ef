/*
 * Plain data holder for the outcome of a formatting step, with one helper that classifies the
 * break that ended it.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.layout;
using ibex4.logical;
using ibex4.regions;
using System.Diagnostics.CodeAnalysis;

namespace ibex4.formatters
{
    internal class FormattingResult
    {
        public int keep_with_next_blocks_count;
        public bool overflow;
        public bool no_content;
        public EBreakType terminating_break_type;
        public FSpanReferenceArea sra;

        /// <summary>
        /// True only for the four page-level break kinds; any other EBreakType value gives false.
        /// </summary>
        public bool getIsAPageBreak()
        {
            return (terminating_break_type == EBreakType.page_before) ||
                   (terminating_break_type == EBreakType.page_after) ||
                   (terminating_break_type == EBreakType.even_page) ||
                   (terminating_break_type == EBreakType.odd_page);
        }
    }
}
