namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a node that may be a kid of a structure tree node.
	/// </summary>
	internal interface IStructureTreeChildNode
	{
	}
}
