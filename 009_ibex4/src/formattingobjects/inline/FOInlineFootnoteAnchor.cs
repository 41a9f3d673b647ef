/*
 * Inline anchor that carries a footnote number fixed at construction and is rendered even when it
 * has no content.
 */
using ibex4.renderer;

namespace ibex4.formattingobjects.inline;

internal class FOInlineFootnoteAnchor : FOInline
{
	private int _footnote_number;
	public FOInlineFootnoteAnchor (
		FRenderingContext rc, int number) : base (rc)
	{
		_footnote_number = number;
	}

	public override bool getRenderEvenIfEmpty()
	{
		return true;
	}

	public int getFootnoteNumber()
	{
		return _footnote_number;
	}
}
