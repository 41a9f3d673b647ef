namespace ibex4.interfaces
{
	/// <summary>
	/// Marks an object whose text goes into the enclosing block's lines.
	/// </summary>
	internal interface ITextGoesInParentBlock
	{
	}
}
