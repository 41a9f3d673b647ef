/*
 * Abstract class holding a single public constant, MAX, set to 9999.
 */
using ibex4.collections;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logical;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;
using ibex4.visitors;

namespace ibex4.layout
{
	abstract class Link
	{
		public const int MAX = 9999;
	}
}
