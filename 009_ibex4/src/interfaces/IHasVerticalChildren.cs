/*
 * Child access plus a count of vertically arranged children.
 */
namespace ibex4.interfaces
{
    internal interface IHasVerticalChildren : IHasChildren
    {
        int getCountOfVerticalChildren();
    }
}
