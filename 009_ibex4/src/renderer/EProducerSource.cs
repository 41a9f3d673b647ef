/*
 * Where the PDF producer value comes from: XMP, Ibex properties, or a default.
 */
namespace ibex4.renderer
{
	internal enum EProducerSource
	{
		XMP,
		IbexProperties,
		Default
	}
}
