namespace ibex4.constants
{
	/// <summary>
	/// Whether an optional component was found: not yet tested, no or yes.
	/// </summary>
	internal enum EInstalled
	{
		NOT_TESTED, no, yes
	}
}
