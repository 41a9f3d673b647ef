/*
 * Inline anchor that carries a marginalia number fixed at construction and is rendered even when
 * it holds no content.
 */
using ibex4.renderer;

namespace ibex4.formattingobjects.inline;

internal class FOInlineMarginaliaAnchor : FOInline
{
	private int _marginalia_number;

	public FOInlineMarginaliaAnchor (
		FRenderingContext rc, int number) : base (rc)
	{
		_marginalia_number = number;
	}

	public override bool getRenderEvenIfEmpty()
	{
		return true;
	}

	public int getMarginaliaNumber()
	{
		return _marginalia_number;
	}
}
