using ibex4.renderer;
using ibex4.logical;
using ibex4.layout;
using ibex4.interfaces;

namespace ibex4.formattingobjects.inline;

/*
 * An anchor to a float which is owned by some other element in the flow,
 * but is used to retrieve the style information for that float.
 *
 * It's only used in block (rather than inline) scenarios
 *
 */
internal class FOFloatAnchor_BlockLevel : FOBlock, IFloatAnchor
{
	/// <summary>
	/// Null until setFloat is called.
	/// </summary>
	private FOFloatBase _float;
	private bool _isPlaced = false;

	public FOFloatAnchor_BlockLevel (FRenderingContext rc) : base (rc) { }

	/// <summary>
	/// Split fragments must remain anchors, so this class is used for them rather than FOBlock.
	/// </summary>
	public override FOBlock createObjectOfSameClass (FRenderingContext rc)
	{
		return new FOFloatAnchor_BlockLevel (rc);
	}

	public bool getIsPlaced()
	{
		return _isPlaced;
	}

	public void setIsPlaced (bool placed)
	{
		_isPlaced = placed;
	}

	public void setFloat (FOFloatBase flot)
	{
		_float = flot;
	}

	public FOFloatBase getFloat() { return _float; }

	/// <summary>
	/// Holds no text and no children, so it lays out as an empty block.
	/// </summary>
	public override bool getAllowsText() { return false; }

	public override bool getCanContainInlineLevelChildren() { return false; }

	public override bool getCanContainBlockLevelChildren() { return false; }
}
