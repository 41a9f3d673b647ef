/*
 * Holds a requested inline-progression dimension and whether the user specified it.
 */
namespace ibex4.layout;

class InlineProgressionDimensionInfo
{
    public int requested_ipd;
    public bool ipd_specified_by_user;
}
