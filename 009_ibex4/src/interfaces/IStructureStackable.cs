namespace ibex4.interfaces
{
	/// <summary>
	/// Marks a node of the PDF structure tree that may stand on the rendering context's structure element stack.
	/// </summary>
	internal interface IStructureStackable
	{
	}
}
