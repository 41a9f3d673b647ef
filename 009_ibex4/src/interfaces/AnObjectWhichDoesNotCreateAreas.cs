namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a formatting object that generates no area of its own, so lookups for the containing area pass over it.
	/// </summary>
	internal interface AnObjectWhichDoesNotCreateAreas
	{
	}
}
