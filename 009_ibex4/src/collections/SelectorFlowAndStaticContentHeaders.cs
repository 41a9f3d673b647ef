/*
 * Keeps intermediate format headers of type flow or static_content.
 */
using ibex4.intermediateformat;

namespace ibex4.collections;

internal class SelectorFlowAndStaticContentHeaders : ListSelector
{
	public override bool include_in_subset(object test)
	{
		if (!(test is IntermediateFormatHeader))
		{
			return false;
		}
		IntermediateFormatHeader intermediateFormatHeader = (IntermediateFormatHeader)test;
		// Any other header type, like any object that is not a header, falls through to false.
		if (intermediateFormatHeader.type == EHeaderType.flow)
		{
			return true;
		}
		if (intermediateFormatHeader.type == EHeaderType.static_content)
		{
			return true;
		}
		return false;
	}
}
