namespace ibex4.interfaces
{
	// Constants with regard to fonts and text for ibex.
	internal abstract class FontConstants
	{
		/// <summary>
		/// Sentinel meaning no mark was found; a value well below any real measurement.
		/// </summary>
		internal static int MARK_NOT_FOUND = -100000;
	}
}
