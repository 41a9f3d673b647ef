/*
 * Holds the SVG attribute names fill, fill-opacity, opacity, stroke-opacity and stroke as shared
 * strings, so code can refer to them by field.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.svg.xml;
using ibex4.utils;
using System;

namespace ibex4.svg
{
    internal class Svg
    {
		internal static String Fill = "fill";

		internal static String FillOpacity = "fill-opacity";

		internal static String Opacity = "opacity";

		internal static String StrokeOpacity = "stroke-opacity";

		internal static String Stroke = "stroke";
	}
}
