/*
 * Returns the text gathered from an object's child elements.
 */
namespace ibex4.interfaces
{
	internal interface IExtractable
	{
		string extractTextFromChildElements();
	}
}
