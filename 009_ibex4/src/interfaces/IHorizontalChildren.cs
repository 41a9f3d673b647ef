using ibex4.formattingobjects;

namespace ibex4.interfaces
{
    /// <summary>
    /// Returns a node's horizontal children as an ExtendedList of objects.
    /// </summary>
    internal interface IHorizontalChildren
    {
        ExtendedList<object> getHorizontalChildren();
    }
}
