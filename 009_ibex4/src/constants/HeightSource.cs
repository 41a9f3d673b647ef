/*
 * Sources a height can be taken from: the font size, an image, or an inline container.
 */
namespace ibex4.constants
{
	internal enum HeightSource
	{
		FontSize,
		Image,
		InlineContainer
	}
}
