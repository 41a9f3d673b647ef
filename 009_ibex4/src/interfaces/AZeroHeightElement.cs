namespace ibex4.interfaces
{
	/// <summary>
	/// Marks an inline element that takes no height on its line.
	/// </summary>
	internal interface AZeroHeightElement
	{
	}
}
