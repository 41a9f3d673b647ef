using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary> Used by the parser for the structure created by the parser
    /// to represent the index. It records the byte offset of the marker
    /// and the range of physical pages on which it has been placed.
    /// </summary>
    internal class FOMarker : ObjectWithAttributes
    {
        /// <summary>
        /// Object number of the page-sequence this marker sits in, kept so markers can be grouped
        /// by sequence.
        /// </summary>
        private long _containing_page_sequence_object_number;

        private long _byte_offset; //byte offset of the inline that is the index-marker in file.

        /// <summary>
        /// Guards the two page fields below; while false they hold default values and every page
        /// query returns false.
        /// </summary>
        private bool _marker_has_been_placed;
        private FPhysicalPageNum _first_page_the_area_containing_the_marker_is_on;
        private FPhysicalPageNum _last_page_the_area_containing_the_marker_is_on;

        public FOMarker(FRenderingContext rc) : base(rc) { }

        public void setContainingPageSequenceObjectNumber(long ono)
        {
            this._containing_page_sequence_object_number = ono;
        }

        public long getContainingPageSequenceObjectNumber()
        {
            return _containing_page_sequence_object_number;
        }

        /// <summary>
        /// Returns this so the call can be chained onto construction.
        /// </summary>
        public FOMarker setByteOffset(long off)
        {
            this._byte_offset = off;
            return this;
        }

        public long getByteOffset()
        {
            return _byte_offset;
        }

        /// <summary>
        /// called from areas, line-area, 
        /// StaticContainer, or other type of area
        /// </summary>
        /// <param name="PageNumber"></param>
        public void updatePlacedPages(FPhysicalPageNum PageNumber)
        {
            // The first placement sets both ends of the range. Later calls only widen the last
            // page and never move the first page, so the first call must come from the earliest
            // page.
            if (!_marker_has_been_placed)
            {
                _last_page_the_area_containing_the_marker_is_on = PageNumber;
                _first_page_the_area_containing_the_marker_is_on = PageNumber;
                _marker_has_been_placed = true;
                return;
            }

            //comparison of FPhysicalPageNum
            _last_page_the_area_containing_the_marker_is_on =
                FPhysicalPageNum.Max(_last_page_the_area_containing_the_marker_is_on, PageNumber); //max
        } //updatePlacedPages

        /// <summary>
        /// Have any areas have been placed, including absolute areas
        /// and anything at all.
        /// </summary>
        /// <returns></returns>
        public bool getHasBeenPlaced()
        {
            return _marker_has_been_placed;
        }

        /// <summary>
        /// Compares the first placed page only, so a marker spanning pages 3 to 5 starts on 3 but
        /// not on 4.
        /// </summary>
        public bool getStartsOnPage(int pno)
        {
            //comparison of FPhysicalPageNum to int
            if ((_marker_has_been_placed == true) && (_first_page_the_area_containing_the_marker_is_on == pno))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inclusive range test. A marker placed on pages 3 to 5 is on page 3, 4 and 5.
        /// </summary>
        public bool getIsOnPage(FPhysicalPageNum pno)
        {
            //comparison of FPhysicalPageNum
            if ((_marker_has_been_placed == true) && (_first_page_the_area_containing_the_marker_is_on <= pno) && (_last_page_the_area_containing_the_marker_is_on >= pno))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the last placed page only.
        /// </summary>
        public bool getEndsOnPage(int pno)
        {
            if ((_marker_has_been_placed == true) && (_last_page_the_area_containing_the_marker_is_on == pno))
            {
                return true;
            }

            return false;
        }

        public bool getStartsOnOrBeforePage(int pno)
        {
            if ((_marker_has_been_placed == true) && (_first_page_the_area_containing_the_marker_is_on <= pno))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Strictly earlier. For a marker first placed on page 3, this is false for page 3 and true
        /// for page 4.
        /// </summary>
        public bool getStartsBeforePage(int pno)
        {
            if ((_marker_has_been_placed == true) && (_first_page_the_area_containing_the_marker_is_on < pno))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Meaningful only after getHasBeenPlaced is true; before that it returns the default
        /// value.
        /// </summary>
        public FPhysicalPageNum getFirstPlacedPage()
        {
            return _first_page_the_area_containing_the_marker_is_on;
        }

        public FPhysicalPageNum getLastPlacedPage()
        {
            return _last_page_the_area_containing_the_marker_is_on;
        }
    } //class
} //namespace
