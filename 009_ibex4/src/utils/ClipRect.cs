/*
 * Bare rectangle: a left and top origin plus inline and block extents.
 */
namespace ibex4.utils;

class ClipRect
{
	public int left, top, inline_progression_dimension, block_progression_dimension;
}
