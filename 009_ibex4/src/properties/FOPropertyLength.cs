namespace ibex4.properties
{
	/// <summary>
	/// Lengths are held in millipoints: 1000 to the point.
	/// </summary>
	internal abstract class FOPropertyLength
	{
		public const int FACTOR_FROM_PT_TO_MILLIPOINT = 1000;
	}
}
