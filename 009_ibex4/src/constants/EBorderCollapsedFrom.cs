namespace ibex4.constants
{
	/// <summary>
	/// Which table element a collapsed border was taken from.
	/// </summary>
	internal enum EBorderCollapsedFrom
	{
		Table, Body, Row, Column, Cell
	}
}
