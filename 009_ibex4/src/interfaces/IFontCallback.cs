namespace ibex4.interfaces
{
	/// <summary>
	/// Registered by callers that supply fonts themselves; a font entry of a callback type is loaded only while one is set.
	/// </summary>
	public interface IFontCallback
	{
	}
}
