namespace ibex4.layout;

using ibex4.logical;

/// <summary>
/// Child access used when a split moves the fully accepted children into the head and then
/// splits the next one.
/// </summary>
internal abstract partial class SolutionHelperAdaptor
{
    /// <summary>
    /// The child that a split looks at next, or null when there is none.
    /// </summary>
    public virtual ObjectWithAttributes first()
    {
        if (empty())
        {
            return null;
        }
        return getChildElementAt(0);
    }

    /// <summary>
    /// Takes the next child out of the wrapped object and returns it. Each adaptor whose children
    /// are stacked in the block-progression direction says how they are removed.
    /// </summary>
    public virtual ObjectWithAttributes remove_first()
    {
        throw new System.NotSupportedException(GetType().Name + " cannot hand on its children one by one");
    }
}
