namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a property whose specified value is kept as given and never run through the expression parser.
	/// </summary>
	internal interface NotParseable
	{
	}
}
