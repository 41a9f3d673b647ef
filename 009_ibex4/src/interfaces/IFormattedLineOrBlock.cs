namespace ibex4.interfaces
{
	/// <summary>
	/// Marks what a block holds once formatted: a line (FFOLine) or a block-level child.
	/// </summary>
	internal interface IFormattedLineOrBlock
	{
	}
}
