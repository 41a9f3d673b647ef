namespace ibex4.constants
{
	/// <summary>
	/// The four sides of a box, as borders, paddings and markers name them.
	/// </summary>
	internal enum EBorderSide
	{
		Top, Bottom, Left, Right
	}
}
