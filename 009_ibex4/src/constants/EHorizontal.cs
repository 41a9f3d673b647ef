namespace ibex4.constants
{
	/// <summary>
	/// Horizontal alignment; HorizontalAlignment.Translate maps the words to it.
	/// </summary>
	internal enum EHorizontal
	{
		None, Left, Right, Center, Justified, StringAlign
	}
}
