namespace ibex4.constants
{
	/// <summary>
	/// The baseline an inline aligns on (alignment-baseline).
	/// </summary>
	internal enum Baseline
	{
		Dominant, BeforeEdge, TextBeforeEdge, Middle, AfterEdge, TextAfterEdge
	}
}
