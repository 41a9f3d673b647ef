namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a formatting object taken out of the normal flow (a float).
	/// </summary>
	internal interface IOutOfLineElement
	{
	}
}
