/*
 * Child access plus a count of horizontally arranged children.
 */
namespace ibex4.interfaces
{
    internal interface IHasHorizontalChildren : IHasChildren
    {
        int getCountOfHorizontalChildren();
    }
}
