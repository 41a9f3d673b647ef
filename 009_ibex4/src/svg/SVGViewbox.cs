using System;
using ibex4.svg;
using ibex4.regularex;
using ibex4.exceptions;

namespace ibex4.svg
{
	/// <summary>
	/// A viewbox descriptor.
	/// </summary>
			/// <url>http://www.w3.org/TR/SVG/coords.html#ViewBoxAttribute</url>
			internal class SvgViewbox
		{
			/// <summary>
			/// The X coordinate (minus axis)
			/// </summary>
			public float min_x;
			/// <summary>
			/// The Y coordinate (minus axis)
			/// </summary>
			public float min_y;
			/// <summary>
			/// The width of the rectangle
			/// </summary>
			public float width;
			/// <summary>
			/// The height of the rectange
			/// </summary>
			public float height;

			/// <summary>
			/// Creates a empty viewbox
			/// </summary>
			public SvgViewbox () { }
			
			/// <summary>
			/// Creates a viewbox using the specified values.
			/// </summary>
			public SvgViewbox (float ax, float ay, float awidth, float aheight)
			{
				min_x = ax;
				min_y = ay;
				width = awidth;
				height = aheight;
			}

			/// <summary>
			/// Creates an instance of <see cref="SvgViewbox"/> using a string in the format "X Y Width Height"
			/// where X, Y, Width and Height are floating point numbers in text format
			/// </summary>
			/// <param name="str">A string similar to <c>"1.0 2.0 3.0 4.0"</c></param>
			public SvgViewbox (string str)
			{
				// Same token rules as SvgRect: the first four values are used, fewer throw with an
				// SvgRect message.
				String[] args = RegexWrapper.getTokens(str);
			if (args.Length >= 4) {
					// Values go through SvgRect.parseToFloat, so units, percent and exponents are
					// accepted and unparsable text becomes 0.
					min_x = SvgRect.parseToFloat (args[0]);
					min_y = SvgRect.parseToFloat (args[1]);
					width = SvgRect.parseToFloat (args[2]);
					height =  SvgRect.parseToFloat (args[3]);
				}else {
					throw new IbexSvgException ("Invalid SvgRect value: " + str);
			}
		}

		/// <summary>
		/// Indicates whether the width or height of this viewbox
		/// is zero or negative.
		/// </summary>
		public bool getIsEmpty ()
			{
				// A zero or negative width or height marks the viewbox as empty.
				return width <= 0 || height <= 0;
		}
	}
}
