/*
 * Kinds of input node: an element start, an element end, or character data.
 */
namespace ibex4.constants
{
	internal enum ENodeType
	{
		start_element,
		end_element,
		characters
	}
}
