namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a word whose text is known only later (a page-number citation), so its line is written after the pages are numbered.
	/// </summary>
	internal interface IsWordWhichShouldBeDeferred
	{
	}
}
