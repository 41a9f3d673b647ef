using ibex4.renderer;

namespace ibex4.formattingobjects.inline;

/*
 * Not actually a subclass of FOIdAnchor since FOIdAnchor
 * inherits from FOBlock.
 */
internal class FOInlineIdAnchor : FOInline
{
	/// <summary>
	/// Anchor that carries only an id. It adds nothing beyond FOInline.
	/// </summary>
	public FOInlineIdAnchor (FRenderingContext rc) : base (rc) { }
}
