/*
 * Holds seven integer baseline offsets, all starting at zero. The copy constructor duplicates each
 * field, so edits to the copy leave the source unchanged.
 */
namespace ibex4.stackers;

internal class BaselineTable
{
    public int text_before_edge = 0;
    public int alphabetic = 0;
    public int middle = 0;
    public int central = 0;
    public int text_after_edge = 0;
    public int before_edge = 0;
    public int after_edge = 0;

    public BaselineTable()
    {
    }

    public BaselineTable(BaselineTable other)
    {
        after_edge = other.after_edge;
        alphabetic = other.alphabetic;
        before_edge = other.before_edge;
        central = other.central;
        middle = other.middle;
        text_after_edge = other.text_after_edge;
        text_before_edge = other.text_before_edge;
    }
}
