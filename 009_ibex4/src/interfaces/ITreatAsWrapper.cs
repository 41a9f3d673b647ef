namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a formatting object that is laid out as a wrapper round its children.
	/// </summary>
	internal interface ITreatAsWrapper
	{
	}
}
