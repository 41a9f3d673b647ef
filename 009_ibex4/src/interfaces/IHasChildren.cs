/*
 * Basic child access for a node: the first and last child, the child count, and removal of the
 * last child.
 */
using ibex4.logical;

namespace ibex4.interfaces
{
	internal interface IHasChildren
	{
        ObjectWithAttributes getLastChild();
        ObjectWithAttributes getFirstChild();
        int getCountOfChildren();
        void remove_last();
	}
}
