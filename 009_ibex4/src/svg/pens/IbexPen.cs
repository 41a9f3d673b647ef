/*
 * Holds the paint settings that PenFactory resolves for a fill or stroke: colour, width, opacity,
 * dash array, cap, join and miter limit. The colour is parsed once at construction, and the
 * getters return the stored values.
 */
using ibex4.color;
using ibex4.svg.brushes;

namespace ibex4.svg.pens
{
	internal class IbexPen
	{
		private FOColour _color;
		private float _width;
		private float _opacity;
		private float[] _dash_array;
		private string _linecap;
		private string _linejoin;
		private float _miter_limit;

		public IbexPen(
				string color,
				float width,
				float opacity,
				float[] dash_array,
				string linecap,
				string linejoin,
				float miter_limit)
		{

			// The colour text is turned into an FOColour once, here. PenFactory passes "black" for
			// currentColor and for url(...) paints.
			_color = ColorFactory.make(color);
			_width = width;
			_opacity = opacity;
			_dash_array = dash_array;
			_linecap = linecap;
			_linejoin = linejoin;
			_miter_limit = miter_limit;
		}

		public string getLineCap()
		{
			return _linecap;
		}

		public string getLineJoin()
		{
			return _linejoin;
		}

		public float[] getDashArray()
		{
			return _dash_array;
		}

		public float getStrokeOpacity()
		{
			return _opacity;
		}

		public float getStrokeWidth()
		{
			return _width;
		}

		public float getMiterLimit()
		{
			return _miter_limit;
		}

		public IIbexBrush getBrush()
		{
			return null;
		}

		public FOColour getColor()
		{
			return _color;
		}
	}
}
