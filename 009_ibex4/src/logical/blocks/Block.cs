/*
 * Abstract base for blocks. Each instance gets an id from a static counter, the block records the
 * width it was last formatted to, and canBeCleared reports whether it may be cleared.
 */
using System;
using ibex4.renderer;

namespace ibex4.logical.blocks;

internal abstract class Block : ibex4.formattingobjects.FONodeWithDynamicContent, ICloneable
{
	/// <summary>
	/// Starts at 1 and is shared by every Block, so ids run 1, 2, 3 in order of construction.
	/// </summary>
	private static long _uniqueIdSource = 1;
	protected static int UNFORMATTED = -1;
	protected int formattedToWidth = UNFORMATTED;
	private bool _pending = false;
	private long _uniqueId;
	bool multiUse;

	public Block(FRenderingContext rc) : base(rc)
	{
		setHasDynamicContent(false);
		_uniqueId = _uniqueIdSource++;
	}
	public long getUniqueId()
	{
		return _uniqueId;
	}

	/// <summary>
	/// Both flags start false, so a new block reports true.
	/// </summary>
	public bool canBeCleared()
	{
		return !multiUse && !_pending;
	}

	public int getFormattedToWidth()
	{
		return formattedToWidth;
	}

	/// <summary>
	/// Setting the width back to UNFORMATTED (-1) marks the block as not yet formatted to any
	/// width.
	/// </summary>
	public void forceFormatToWidthToBeCalled()
	{
		formattedToWidth = UNFORMATTED;
	}

	public virtual void reset()
	{
	}
	public virtual bool setParentToDocument()
	{
		return true;
	}
}
