/*
 * Empty abstract base that StandardFontCreator derives from.
 */
namespace ibex4.destinations.pdf.fonts;

internal abstract class FontCreator
{
}
