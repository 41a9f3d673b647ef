using System;
using ibex4.exceptions;
using ibex4.regularex;

namespace ibex4.svg {

	/// <summary>
	/// A rectange with x, y, width and height
	/// </summary>
	internal class SvgRect {

		/// <summary>
		/// The X coordinate
		/// </summary>
		public float x;
		/// <summary>
		/// The Y coordinate
		/// </summary>
		public float y;
		/// <summary>
		/// The width of the rectangle
		/// </summary>
		public float width;
		/// <summary>
		/// The height of the rectange
		/// </summary>
		public float height;

		/// <summary>
		/// Converts a value into a string representation. E.g preventing exponential format from <see cref="Convert.ToString(float)"/>
		/// </summary>
		/// <param name="value">A number</param>
		/// <returns>A string of the number</returns>
		public static string parseToString(float value) {
			// Uses the shared number format so the decimal separator does not depend on the
			// current culture.
			String str = Convert.ToString(value, ibex4.utils.helpers.ByteHelper.NZFormat);
			// Following Microsoft Standard Convention the Exponent prefix is E
			// I prevent writing zeros in the format "1,00E-10"
			if (str.Contains("E")) {
				// Convert to double instead and try again
				str = Convert.ToString((double)value, ibex4.utils.helpers.ByteHelper.NZFormat);
			}
			return str;
		}

		private static readonly char[] exponent_chars = new char[] { 'E', 'e' };

		/// <summary>
		/// Converts a string into a floating point number
		/// </summary>
		/// <returns>A string of the number</returns>
		/// <param name="str">A string</param>
		public static float parseToFloat(string str) {
			float value;
			// Any 'e' is taken as an exponent, so a unit string containing e would split here too.
			int i = str.IndexOfAny(exponent_chars);
			if (i > -1) {
				// Exponent notation
				float fraction = parseToFloat(ibex4.utils.helpers.StringHelper.sub(str, 0, i));
				float exponent = parseToFloat(ibex4.utils.helpers.StringHelper.sub(str, i + 1));
				// Power of ten times mantissa: "1.5e2" gives 10^2 * 1.5 = 150.
				value = (float)Math2.Pow(10, exponent) * fraction;
				return value;
			} else {
				try {
					// An empty string, including an empty mantissa or exponent after splitting,
					// reads as 0.
					if (str.Length == 0) {
						return 0;
					} else {
						float multiplier = 1;
						var spair = new ibex4.svg.properties.StringMultiplierPair(str);
						// Known unit suffixes are stripped and replaced by their multiplier.
						if (ibex4.svg.properties.NumericProperty.getMultiplerFromUnitsAndRemove(spair, true)) {
							str = spair.str;
							multiplier = spair.multiplier;
						} else if (str.EndsWith("%")) {
							str = str.Substring(0, str.Length - 1);
							multiplier = 1f;
						} else {
							multiplier = 1;
						}

						// Default decimal format
						try {
							// Strings that still fail to convert give 0 instead of throwing, so
							// bad numbers turn silently into 0.
							value = Convert.ToSingle(str, ibex4.utils.helpers.ByteHelper.NZFormat) * multiplier;
						} catch (Exception) {
							// Catch examples like "100."
							value = 0;
						}
					}
				} catch (Exception e) {
					throw new IbexSvgException("Input string was not in a correct format: " + str, e);
				}
			}
			return value;
		}

		/// <summary>
		/// Creates a rectange using the specified values.
		/// </summary>
		public SvgRect(float ax, float ay, float awidth, float aheight) {
			x = ax;
			y = ay;
			width = awidth;
			height = aheight;
		}

		/// <summary>
		/// Copy constructor for <see cref="SvgRect"/>
		/// </summary>
		public SvgRect(SvgRect other) {
			x = other.x;
			y = other.y;
			width = other.width;
			height = other.height;
		}

		/// <summary>
		/// An empty rectangle.
		/// </summary>
		public static readonly SvgRect Empty = new SvgRect(0f, 0f, 0f, 0f);

		/// <summary>
		/// Indicates whether the width or height of this rectangle
		/// is zero or negative.
		/// </summary>
		public bool getIsEmpty() {
			// Negative sizes count as empty as well as zero ones.
			return width <= 0 || height <= 0;
		}

		/// <summary>
		/// Sets the X
		/// </summary>
		public void setX(float value) {
			x = value;
		}

		/// <summary>
		/// Sets the Y
		/// </summary>
		public void setY(float value) {
			y = value;
		}

		/// <summary>
		/// Sets the width
		/// </summary>
		public void setWidth(float value) {
			width = value;
		}

		/// <summary>
		/// Sets the height
		/// </summary>
		public void setHeight(float value) {
			height = value;
		}

		/// <summary>
		/// Retrieves the X value
		/// </summary>
		/// <returns>The X value</returns>
		public float getX() {
			return x;
		}

		/// <summary>
		/// Retrieves the Y value
		/// </summary>
		/// <returns>The Y value</returns>
		public float getY() {
			return y;
		}

		/// <summary>
		/// Retrieves the width.
		/// </summary>
		public float getWidth() {
			return width;
		}

		/// <summary>
		/// Retrieves the height.
		/// </summary>
		public float getHeight() {
			return height;
		}

		/// <summary>
		/// Creates an instance of <see cref="SvgRect"/> using a string in the format "X Y Width Height"
		/// where X, Y, Width and Height are floating point numbers in text format
		/// </summary>
		/// <param name="str">A string similar to <c>"1.0 2.0 3.0 4.0"</c></param>
		public SvgRect(string str) {
			// Extra tokens past four are ignored; fewer than four throw.
			String[] args = RegexWrapper.getTokens(str);
			if (args.Length >= 4) {
				x = parseToFloat(args[0]);
				y = parseToFloat(args[1]);
				width = parseToFloat(args[2]);
				height = parseToFloat(args[3]);
			} else {
				throw new IbexSvgException("Invalid SvgRect value: " + str);
			}
		}
	}
}
