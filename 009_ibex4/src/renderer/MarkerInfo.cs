/*
 * Pairs a marker with two flags, is_first and is_last, set at construction; TableFragment stores
 * one per added marker.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logging;



namespace ibex4.renderer
{
    class MarkerInfo
    {
        public bool is_first;
        public bool is_last;
        public FOMarker marker;
        public MarkerInfo(
            FOMarker amarker,
            bool first,
            bool last)
        {
            is_first = first;
            is_last = last;
            marker = amarker;
        }
    }
}
