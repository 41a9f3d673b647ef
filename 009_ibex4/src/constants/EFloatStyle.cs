namespace ibex4.constants
{
	/// <summary>
	/// Where a float goes: before (a before-float) or to a side.
	/// </summary>
	internal enum EFloatStyle
	{
		before, left, right, inside, outside
	}
}
