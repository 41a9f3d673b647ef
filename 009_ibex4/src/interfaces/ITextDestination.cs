/*
 * Target for inline nodes made from text. It adds nodes through push_back and exposes its last
 * child and its whitespace, linefeed and collapse modes.
 */
using ibex4.constants;
using ibex4.formattingobjects.inline;
using ibex4.logical;

namespace ibex4.interfaces
{
	internal interface ITextDestination
	{
		void push_back(FInlineLevelNode node);
		ObjectWithAttributes getLastChild();
		EWhitespaceTreatment getWhitespaceTreatment();
		ELinefeedTreatment getLinefeedTreatment();
		EWhitespaceCollapse getWhitespaceCollapse();
		bool getEndsWithInlineElementsWhichWillMakeAnInline();
	}
}
