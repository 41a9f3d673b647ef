using System;
using ibex4.regularex;

namespace ibex4.svg {

	/// <summary>
	/// A transformation description as described in "The transform attribute: http://www.w3.org/TR/SVG/coords.html#TransformAttribute
	/// </summary>
	internal class SvgTransform {

		private SvgMatrix _matrix;

		/// <summary>
		/// Creates a new identity SvgTransform
		/// </summary>
		public SvgTransform() {
			_matrix = new SvgMatrix();
		}

		public SvgTransform(SvgMatrix matrix) {
			_matrix = matrix;
		}

		/// <summary>
		/// Factory function that converts a transform string into a SvgTransform. 
		/// </summary>
		/// <param name="str">A string like "matrix(1.0, 0, 0, 1.1, 0, 0) scale(2.0) rotate(3.5). Normally this string comes from a the "transform" attribute in a SVG object</param>
		/// <returns>A SvgTransform containing all transformations specified in the str string.</returns>
		public static SvgTransform make(string str) {
			// Null or empty input gives the identity rather than an error.
			if ((str == null) || (str.Length == 0)) {
				// Empty transform returns a empty description. Seen in "use" element
				return new SvgTransform();
			}
			ibex4.formattingobjects.ExtendedList<object> transforms = new ibex4.formattingobjects.ExtendedList<object>();
			// Each match is one "name(args)" item; names are letters only and arguments may hold
			// digits, signs, dots, commas, whitespace and exponents.
			RegexWrapper pattern = new RegexWrapper("([A-Za-z]+)\\s*\\(([\\-0-9\\.\\,\\seE\\+]+)\\)");
			RegexMatchIterator iter = pattern.getMatchIterator(str);
			while (iter.more()) {
				transforms.push_back(new SvgTransform(iter.getValue()));
				iter.next();
			}
			// Throws if nothing matched, so a non-empty string with no valid transform item is not
			// treated as identity.
			SvgTransform svgTransform = (SvgTransform)transforms.getAt(0);
			SvgMatrix combined_matrix = svgTransform.getMatrix();
			// Items are combined left to right, so in "translate(10) scale(2)" the scale is
			// applied to a point first.
			for (int i = 1; i < transforms.size(); i++) {
				svgTransform = (SvgTransform)transforms.getAt(i);
				if (svgTransform._matrix == null) {
					svgTransform._matrix = new SvgMatrix();
				}
				SvgMatrix temp = svgTransform._matrix;
				combined_matrix = combined_matrix.Multiply(temp);
			}
			return new SvgTransform(combined_matrix);
		}

		/// <summary>
		/// Creates a SvgTransform from an element of the transform string. For instance: "rotate( 45.0 )". Use the "make(string)" function to use this constructor
		/// </summary>
		/// <param name="str">The element of the transformation string</param>
		private SvgTransform(string str) {
			String full_str = str;
			int paren = str.IndexOf("(");
			String trans_type = ibex4.utils.helpers.StringHelper.sub(str, 0, paren).Trim();
			// The substring drops the name, the opening parenthesis and the final character, which
			// is the closing parenthesis matched by the regex.
			String[] raw_tokens = RegexWrapper.getTokens(ibex4.utils.helpers.StringHelper.sub(str, paren + 1, str.Length - paren - 2).Trim());
			int num_tokens = raw_tokens.Length;

			// Only clips a leading empty token when more than two tokens exist, so a one- or
			// two-argument list keeps it.
			if (raw_tokens.Length > 2 && raw_tokens[0].Length == 0) {
				// if there's an empty string at the start, clip it
				String[] temp = new String[raw_tokens.Length - 1];
				Array.Copy(raw_tokens, 1, temp, 0, temp.Length);
				raw_tokens = temp;
				num_tokens--;
			}
			int wanted_tokens = 6; // The maximum number of interesting raw_tokens. Not all transforms uses all tokens. Ignore extra raw_tokens
			// Sized to the full token count, so extra tokens past six stay 0 rather than being
			// parsed.
			float[] tokens = new float[num_tokens];
			for (int i = 0; (i < num_tokens) && (i < wanted_tokens); i++) {
				float f = SvgRect.parseToFloat(raw_tokens[i]);
				tokens[i] = f;
			}

			// Unknown names fall through every test and leave the matrix null, which make() then
			// replaces with identity.
			if ("translate".Equals(trans_type)) {
				switch (num_tokens) {
					case 1:
						setTranslate(tokens[0], 0);
						break;
					case 2:
						setTranslate(tokens[0], tokens[1]);
						break;
					default:
						throw new exceptions.IbexSvgException("Wrong number of arguments in translate transform [" + full_str + "]");
				}
			}
			if ("rotate".Equals(trans_type)) {
				switch (num_tokens) {
					case 1:
						setRotate(tokens[0]);
						break;
					case 3:
						setRotate(tokens[0], tokens[1], tokens[2]);
						break;
					default:
						throw new exceptions.IbexSvgException("Wrong number of arguments in rotate transform");
				}
			}
			if ("scale".Equals(trans_type)) {
				switch (num_tokens) {
					case 1:
						setScale(tokens[0], tokens[0]);
						break;
					case 2:
						setScale(tokens[0], tokens[1]);
						break;
					default:
						throw new exceptions.IbexSvgException("Wrong number of arguments in scale transform");
				}
			}
				if ("skewX".Equals(trans_type)) {
				if (num_tokens != 1) {
					throw new exceptions.IbexSvgException("Wrong number of arguments in skewX transform");
				}
				setSkewX(tokens[0]);
			}
			if ("skewY".Equals(trans_type)) {
				if (num_tokens != 1) {
					throw new exceptions.IbexSvgException("Wrong number of arguments in skewY transform");
				}
				setSkewY(tokens[0]);
			}
			if ("matrix".Equals(trans_type)) {
				// More than six arguments are accepted; only the first six are used.
				if (num_tokens < 6) {
					throw new exceptions.IbexSvgException("Wrong number of arguments in matrix transform");
				}
				setMatrix(new SvgMatrix(tokens[0], tokens[1], tokens[2], tokens[3], tokens[4], tokens[5]));
			}
		}

		/// <summary>
		/// Gets the SVG matrix corresponding to this transformation
		/// </summary>
		/// <returns>The generated SVG matrix</returns>
		public SvgMatrix getMatrix() {
			// Callers always get a matrix; a null one reads as identity.
			if (_matrix == null) {
				return new SvgMatrix();
			}
			return _matrix;
		}

		/// <summary>
		/// Sets the transformation matrix
		/// </summary>
		/// <param name="matrix">SVG matrix</param>
		public void setMatrix(SvgMatrix matrix) {
			_matrix = matrix;
		}

		/// <summary>
		/// Sets the transformation as a translation with tx=<paramref name="tx"/> and ty=<paramref name="ty"/>
		/// </summary>
		/// <param name="tx">tx parameter</param>
		/// <param name="ty">ty paramter</param>
		public void setTranslate(float tx, float ty) {
			_matrix = new SvgMatrix().translate(tx, ty);
		}

		/// <summary>
		/// Sets the transformation as a scaling with sx=<paramref name="sx"/> and sy=<paramref name="sy"/>
		/// </summary>
		/// <param name="sx">Scaling for the X axis</param>
		/// <param name="sy">Scaling for the Y axis</param>
		public void setScale(float sx, float sy) {
			_matrix = new SvgMatrix().scaleNonUniform(sx, sy);
		}

		/// <summary>
		/// Sets the transformation as a rotation using angle=<paramref name="angle"/>
		/// </summary>
		/// <param name="angle">Rotation angle</param>
		public void setRotate(float angle) {
			_matrix = new SvgMatrix().rotate(angle);
		}

		/// <summary>
		/// Sets the transformation as a rotation using angle=<paramref name="angle"/>, cx=<paramref name="cx"/>,
		/// and cy=<paramref name="cy"/>
		/// </summary>
		/// <param name="angle">Rotation angle</param>
		/// <param name="cx">Rotation center X</param>
		/// <param name="cy">Rotation center Y</param>
		public void setRotate(float angle, float cx, float cy) {
			// Translate to the centre, rotate, then translate back, so the point (cx, cy) stays
			// fixed.
			_matrix = new SvgMatrix().translate(cx, cy).rotate(angle).translate(-cx, -cy);
		}

		/// <summary>
		/// Sets the transformation as a shearing using angle=<paramref name="angle"/>
		/// </summary>
		/// <param name="angle">Shearing angle</param>
		public void setSkewX(float angle) {
			_matrix = new SvgMatrix().SkewX(angle);
		}

		/// <summary>
		/// Sets the transformation as a shearing about the Y axis using angle=<paramref name="angle"/>.
		/// </summary>
		/// <param name="angle">Shearing angle</param>
		public void setSkewY(float angle) {
			_matrix = new SvgMatrix().SkewY(angle);
		}
	}
}
