using ibex4.renderer;

namespace ibex4.formattingobjects.inline;

/*
 * Used for $k-xsl:character, which is a char specified with unicode,
 * decimal, named character entity etc.
 */
internal class FOCharacter : FPCDATA
{
	/// <summary>
	/// Behaves exactly like character data. Only the type tells it apart.
	/// </summary>
	public FOCharacter (FRenderingContext rc) : base (rc) { }
}
