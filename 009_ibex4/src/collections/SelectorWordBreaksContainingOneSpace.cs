/*
 * Keeps word breaks of exactly one character whose code point is 32, the space; the letter count
 * is checked first, so first() is only read on one-letter breaks.
 */
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;

namespace ibex4.collections;

internal class SelectorWordBreaksContainingOneSpace : ListSelector
{
	public override bool include_in_subset(object test)
	{
		if (!(test is PCDATA_WordBreak))
		{
			return false;
		}
		PCDATA_WordBreak pCDATA_WordBreak = (PCDATA_WordBreak)test;
		if (pCDATA_WordBreak.getLetterCount() == 1 && pCDATA_WordBreak.first().CodePoint == 32)
		{
			return true;
		}
		return false;
	}
}
