/*
 * Layout of Type 1 font data: pc, raw, or mac, with undefined as the zero default.
 */
namespace ibex4.constants
{
	internal enum type1_pdb_format
	{
		undefined,
		pc,
		raw,
		mac
	}
}
