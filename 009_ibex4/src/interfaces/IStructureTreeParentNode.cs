namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a structure tree node that may hold kids.
	/// </summary>
	internal interface IStructureTreeParentNode
	{
	}
}
