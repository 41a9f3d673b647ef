namespace ibex4.interfaces
{
	/// <summary>
	/// Formats page numbers in place of the built-in formats.
	/// </summary>
	public interface IPageNumberFormatCallback
	{
		/// <summary>Returns the text for the number in the given format (the format attribute of the page sequence).</summary>
		string Format(string number_format, int number);
	}
}
