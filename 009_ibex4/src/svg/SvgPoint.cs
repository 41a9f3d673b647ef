namespace ibex4.svg {

	/// <summary>
	/// A simple 2D cordenate
	/// </summary>
	internal class SvgPoint {
		/// <summary>
		/// First coordinate
		/// </summary>
		public float x;
		/// <summary>
		/// Second coordinate
		/// </summary>
		public float y;

		/// <summary>
		/// Creats an empty <see cref="SvgPoint"/>
		/// </summary>
		public SvgPoint() { }

		/// <summary>
		/// Copy constructor for <see cref="SvgPoint"/>
		/// </summary>
		public SvgPoint(SvgPoint other) { x = other.x; y = other.y; }

		/// <summary>
		/// Creats a new <see cref="SvgPoint"/> with <paramref name="ax"/> as first coordinate
		/// and <paramref name="ay"/> as second coordinate.
		/// </summary>
		public SvgPoint(float ax, float ay) { x = ax; y = ay; }

	}
}
