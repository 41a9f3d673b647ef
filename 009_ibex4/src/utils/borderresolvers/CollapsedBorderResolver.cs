namespace ibex4.utils.borderresolvers
{
    using ibex4.constants;
    using ibex4.formattingobjects;
    using ibex4.formattingobjects.tables;

    /**
     * Abstract class which provides a method to support collapsing borders in tables
     */
    internal abstract class CollapsedBorderResolver {
        /**
         * The collapse method
         *
         * @param rows          The list of rows to check with
         * @param row_index     current index of the header
         * @param header        Can be null!
         * @param footer        Can be null!
         * @param is_first_body True if {@code body} is the first table body element
         * @param is_last_body  True if {@code body} is the last table body element
         */
        public abstract void collapse(ExtendedList<FOTableRow> rows,
                                      int row_index,
                                      FOTableHeader header,
                                      FOTableFooter footer,
                                      bool is_first_body,
                                      bool is_last_body);
    }
}
