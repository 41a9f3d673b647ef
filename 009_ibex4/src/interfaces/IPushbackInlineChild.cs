/*
 * Accepts an inline-level node through push_back.
 */
using ibex4.formattingobjects.inline;

namespace ibex4.interfaces
{
	internal interface IPushbackInlineChild
	{
		void push_back(FInlineLevelNode node);
	}
}
