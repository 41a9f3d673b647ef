namespace ibex4.constants
{
	/// <summary>
	/// The break that ends a formatting step: none, a column or page break, or one to an even or odd page.
	/// </summary>
	internal enum EBreakType
	{
		None, column, page_before, page_after, even_page, odd_page, ignore
	}
}
