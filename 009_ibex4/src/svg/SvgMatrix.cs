using ibex4.exceptions;

namespace ibex4.svg {

	/* Reference http://www.w3.org/TR/SVG/coords.html#InterfaceSVGMatrix */

	/// <summary>
	/// An SVG "matrix" as described in http://www.w3.org/TR/SVG/coords.html#InterfaceSVGMatrix
	/// </summary>
	internal class SvgMatrix {

		/// <summary>
		/// Fields follow the SVG layout [a c e; b d f; 0 0 1]: m11=a, m12=b, m21=c, m22=d, dx=e,
		/// dy=f, so points map as x' = a*x + c*y + e.
		/// </summary>
		private double m11, m12, m21, m22, dx, dy;
		public SvgMatrix() : this(1, 0, 0, 1, 0, 0) { }

		public SvgMatrix(double a, double b, double c, double d, double e, double f) {
			m11 = a; m12 = b; m21 = c; m22 = d; dx = e; dy = f;
		}

		public float getA() { return (float)m11; }
		public float getB() { return (float)m12; }
		public float getC() { return (float)m21; }
		public float getD() { return (float)m22; }
		public float getE() { return (float)dx; }
		public float getF() { return (float)dy; }

		/// <summary>
		/// Performs matrix multiplication of this SVGMatrix (the 'primary')
		/// with the secondMatrix SVGMatrix (the 'secondary').
		/// </summary>
		/// <returns> the resulting SvgMatrix</returns>
		/// <param name="secondMatrix">The second matrix of the multiplication</param>
		public SvgMatrix Multiply(SvgMatrix secondMatrix) {
			var B = secondMatrix;
			// Computes this * B, so B acts first on a point and this acts second; swapping the
			// operands changes the result for anything but commuting transforms.
			return new SvgMatrix(
					m11 * B.m11 + this.m21 * B.m12,
					m12 * B.m11 + this.m22 * B.m12,
					this.m11 * B.m21 + this.m21 * B.m22,
					m12 * B.m21 + this.m22 * B.m22,
					m11 * B.dx + this.m21 * B.dy + this.dx,
					m12 * B.dx + this.m22 * B.dy + this.dy
			);
		}

		/// <summary> 
		/// Inverts this matrix
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix Inverse() {
			double det = m11 * m22 - m12 * m21;
			// An exact zero test only; a nearly singular matrix passes and yields very large
			// coefficients.
			if (det == 0) {
				throw new IbexSvgException("matrix not invertible");
			}
			double invdet = (1 / det);
			// Translation of the inverse is -(M^-1 * t); for the identity with dx=2, dy=3 this
			// gives e=-2, f=-3.
			var e_ = dy * m21 - dx * m22;
			var f_ = dx * m12 - dy * m11;

			return new SvgMatrix(m22 * invdet, -m12 * invdet, -m21 * invdet,
					m11 * invdet, e_ * invdet, f_ * invdet);
		}

		/// <summary> 
		/// Postmultiplies the transformation represented by this matrix
		/// with a translation matrix
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix translate(float x, float y) {
			// The translation is expressed in the local axes, so with scale 2 a translate(1,0)
			// moves dx by 2, not 1.
			return new SvgMatrix(m11, m12, m21, m22,
					m11 * x + m21 * y + dx, m12 * x + m22 * y + dy);
		}

		/// <summary>
		/// Post-multiplies a uniform scale matrix with the matrix.
		/// </summary>
		/// <returns>The scale.</returns>
		/// <param name="scaleFactor">Scale factor.</param>
		public SvgMatrix Scale(float scaleFactor) {
			// Translation is kept, so only the axes scale, matching a post-multiplied scale.
			return new SvgMatrix(m11 * scaleFactor, m12 * scaleFactor, m21 * scaleFactor,
					m22 * scaleFactor, dx, dy);
		}

		/// <summary> 
		/// Postmultiplies a matrix representing a non-uniform scale
		/// transformation
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix scaleNonUniform(float scaleFactorX, float scaleFactorY) {
			return new SvgMatrix(m11 * scaleFactorX, m12 * scaleFactorX,
					m21 * scaleFactorY, m22 * scaleFactorY, dx, dy);
		}

		/// <summary> 
		/// Postmultiplies the transformation represented by this matrix
		/// with a clockwise rotation matrix
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix rotate(float angle) {
			// Degrees to radians; rotate(90) gives cos 0, sin 1, turning (1,0) into (0,1), which
			// is clockwise with y pointing down.
			double rad = angle * System.Math.PI / 180.0;
			double cos = System.Math.Cos(rad), sin = System.Math.Sin(rad);

			return new SvgMatrix(m11 * cos + m21 * sin, m12 * cos + m22 * sin,
					m11 * -sin + m21 * cos, m12 * -sin + m22 * cos, dx, dy);
		}

		/// <summary> Post-multiplies the transformation represented by the matrix (0,1,-1,0,0,0)
		/// (which represents a 90-degree clockwise rotation) with the vector
		/// (x,y).
		/// 
		/// Of course, there is nothing SVG-specific about this matrix operation
		/// but it is very useful when implementing markers.
		/// 
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix RotateFromVector(float x, float y) {
			// Rejects any axis-aligned vector such as (1,0), not just the zero vector, so
			// horizontal and vertical directions throw here.
			if (x == 0 || y == 0) {
				throw new IbexSvgException("rotate from vector x==0 or y==0");
			}
			// Normalising by the length makes (3,4) give cos 0.6 and sin 0.8 whatever the vector's
			// magnitude.
			double scale = System.Math.Sqrt(x * x + y * y);
			double cos = x / scale;
			double sin = y / scale;
			return new SvgMatrix(m11 * cos + m21 * sin, m12 * cos + m22 * sin,
					m11 * -sin + m21 * cos, m12 * -sin + m22 * cos, dx, dy);
		}

		/// <summary> 
		/// Post-multiplies a matrix which represents flip about the X axis.
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix FlipX() {
			return new SvgMatrix(-m11, -m12, m21, m22, dx, dy);
		}

		/// <summary>
		/// Post-multiplies a matrix which represents flip about the Y axis.
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix FlipY() {
			return new SvgMatrix(m11, m12, -m21, -m22, dx, dy);
		}

		/// <summary>
		/// Posst-multiplies a shear matrix about the X axis.
		/// </summary>
		/// <returns> the SvgMatrix</returns>
		public SvgMatrix SkewX(float angle) {
			// Only the second column changes: x' gains tan(angle) times y in local axes; angles
			// near 90 give huge values.
			double t = Math2.Tan(angle * System.Math.PI / 180.0);
			return new SvgMatrix(m11, m12, m11 * t + m21, m12 * t + m22, dx, dy);
		}


		/// <summary>
		/// Post-multiplies a shear matrix about the Y axis.
		/// </summary>
		/// <returns>the resulting SvgMatrix</returns>
		public SvgMatrix SkewY(float angle) {
			double t = Math2.Tan(angle * System.Math.PI / 180.0);
			return new SvgMatrix(m11 + m21 * t, m12 + m22 * t, m21, m22, dx, dy);
		}

		/// <summary>
		///Applies the transform to a point.
		///</summary>
		public void transformPoint(SvgPoint point) {
			// Copies are needed because point.x is overwritten before y is computed from the old
			// x.
			float x_ = point.x, y_ = point.y;
			point.x = (float)(x_ * m11 + y_ * m21 + dx);
			point.y = (float)(x_ * m12 + y_ * m22 + dy);
		}
	}
}
