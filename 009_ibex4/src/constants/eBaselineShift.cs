/*
 * Baseline shift kinds: the plain baseline, superscript, subscript, or an explicit length.
 */
namespace ibex4.constants
{
	enum eBaselineShift
	{
		baseline,
		superscript,
		subscript,
		length
	}
}
