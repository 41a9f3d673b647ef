/*
 * What a transformation is measured against. Value 3 is skipped, so
 * ContainingReferenceAreaIncludingNormals equals 4.
 */
namespace ibex4.constants
{
	enum ETransformationBasis
	{
		ParentObject,
		PageViewportArea,
		ContainingReferenceArea,
		ContainingReferenceAreaIncludingNormals = 4
	}
}
