namespace ibex4.constants
{
	/// <summary>
	/// The colour space a document is written in.
	/// </summary>
	internal enum EDocumentColorSpace
	{
		RGB, CMYK
	}
}
