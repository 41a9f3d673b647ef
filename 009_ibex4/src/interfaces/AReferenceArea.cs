namespace ibex4.interfaces
{
	/// <summary>
	/// Marks an area that sets up its own coordinate system: children's positions and indents are taken from it.
	/// </summary>
	internal interface AReferenceArea
	{
	}
}
