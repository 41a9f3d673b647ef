/*
 * Which slice of a split object is meant: leading, middle, trailing, or all.
 */
namespace ibex4.constants
{
	enum eSlice { leading, middle, trailing, all }
}
