/*
 * Rendering pass kinds: a normal pass, or a pass drawing only table backgrounds or only table
 * borders.
 */
namespace ibex4.constants
{
	internal enum EPassType
	{
	 	Normal, TableBackgroundsOnly, TableBordersOnly
	}
}
