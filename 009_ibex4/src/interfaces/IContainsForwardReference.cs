/*
 * An object with a name and an emptiness check that can be handed an XObjectPlaceHolder.
 */
using ibex4.destinations.pdf;

namespace ibex4.interfaces
{
	internal interface IContainsForwardReference
	{
		string getName();
		bool isEmpty();
		void setPlaceHolder(XObjectPlaceHolder obj);
	}
}
