/*
 * Pairs a baseline identifier, defaulting to "alphabetic", with a baseline table and a point size.
 */
namespace ibex4.stackers;

internal class ScaledBaselineTable
{
    public string baseline_identifier = "alphabetic";
    public BaselineTable baseline_table = new BaselineTable();
    public float font_size_pts;

    public ScaledBaselineTable()
    {
    }

    public ScaledBaselineTable(ScaledBaselineTable other)
    {
        baseline_identifier = other.baseline_identifier;
        // The table is copied rather than shared, so the two instances stay independent.
        baseline_table = new BaselineTable(other.baseline_table);
        font_size_pts = other.font_size_pts;
    }
}
