namespace ibex4.interfaces
{
	/// <summary>
	/// Marks the rendering context as what the word writer checks a word's attributes against
	/// while it builds the word's runs.
	/// </summary>
	internal interface IChecker
	{
	}
}
