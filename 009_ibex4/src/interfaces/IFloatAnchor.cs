/*
 * Links an anchor to its float and reports whether that float has been placed.
 */
using ibex4.formattingobjects;

namespace ibex4.interfaces
{
	internal interface IFloatAnchor
	{
		void setFloat(FOFloatBase flot);
		FOFloatBase getFloat();
		bool getIsPlaced();
	}
}
