namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a formatting object whose character content is ignored.
	/// </summary>
	internal interface AnObjectWhichShouldBeEmpty
	{
	}
}
