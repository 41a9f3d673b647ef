namespace ibex4.logical
{
	// This is used in the orientation switching
	// so that, when we encounter one of these
	// we know that we are dealing with a non-rotatable
	// object so don't switch orientation "locally"
	internal class NonRotateableArea
	{
		// these are the bounding box
		// or the width or height to be
		// used on non-rotatable things
		public int width = 0;
		/// <summary>
		/// Size kept for an area that does not rotate with a local orientation change.
		/// </summary>
		public int height = 0;
	}
}
