using ibex4.renderer;
using ibex4.logical;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.layout;

namespace ibex4.formattingobjects.inline;

/*
 *
 * An anchor to a float which is owned by some other element in the flow,
 * but is used to retrieve the style information for that float.
 *
 * It's only used in inline scenarios
 *
 */
internal class FOFloatAnchor_InlineLevel : PCDATA_ZeroWidthElement,
	IFloatAnchor, IPDFWritable, AZeroHeightElement
{
	/// <summary>
	/// Null until setFloat is called. Registration fails while it is unset.
	/// </summary>
	private FOFloatBase _float;
	private bool _isPlaced = false;

	public FOFloatAnchor_InlineLevel (FRenderingContext rc) : base (rc) { }

	public FOFloatBase getFloat()
	{
		return _float;
	}

	public override bool getIsWhitespace()
	{
		return false;
	}

	public bool getIsPlaced()
	{
		return _isPlaced;
	}

	public void setIsPlaced (bool placed)
	{
		_isPlaced = placed;
	}

	public override bool getAllowsText() { return false; }

	public override bool getShouldCreateTextObject (FRenderingContext rc)
	{
		return false;
	}

	public override bool getCanContainInlineLevelChildren() { return true; }

	public void setFloat(FOFloatBase flot)
	{
		_float = flot;
	}

	public override void calculateWidth (FRenderingContext rc,
		FInlineLevelNode previousOnLine)
	{
		// Takes no width on the line, so it never shifts the text around it.
		allocation_ipd = content_ipd = 0;
	}

	/*
	 * addAssociatedFloatToContainingNRA
	 * Attempts to register the float with the NRA on the stack. If the NRA
	 * doesn't exist, then the float can't be used in the destined NRA.
	 * Since it's a zero-area element, we shouldn't be creating an
	 * associated NRA, unlike FOBlock (for block scenarios).
	 */
	public override bool addAssociatedFloatToContainingNRA (AreaStack stack)
	{
		// Fails if there is no reference area or no float. The caller receives false and nothing
		// is registered.
		ObjectWithAttributes nra = stack.getReferenceArea();
		if (nra == null)
			return false;

		if (_float == null)
			return false;

		bool outcome = nra.addFloatToReferenceArea (_float);
		return outcome;
	}

	public override IPDFWriter getWriter()
	{
		// Writes nothing to the output, because the float itself is drawn elsewhere.
		return new NullWriter();
	}
}
