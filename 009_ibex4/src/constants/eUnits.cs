/*
 * Units a value can carry: lengths in mm, cm, pt, in, mps, pc, px or em, or scalar, string or
 * color. NONE is zero.
 */
namespace ibex4.constants
{
	enum eUnits {
		NONE, MM, CM, PT, IN, MPS, PC,
		SCALAR, PX, EM, STRING, COLOR
	}
}
