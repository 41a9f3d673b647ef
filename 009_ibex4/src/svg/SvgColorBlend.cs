namespace ibex4.svg {
	/// <summary>
	/// Color transition: colors and their positions
	/// </summary>
	internal class SvgColorBlend {
		/// <summary>
		/// Kept index for index with positions: colors[i] sits at positions[i].
		/// </summary>
		public ibex4.formattingobjects.ExtendedList<object> colors = new ibex4.formattingobjects.ExtendedList<object>();
		public ibex4.formattingobjects.ExtendedList<float> positions = new ibex4.formattingobjects.ExtendedList<float>();
		public SvgColorBlend() {
		}
	}
}
