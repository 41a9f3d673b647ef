/*
 * Defines merge-ranges-across-index-key-references as a string property whose initial specified
 * value is "merge", identified by Ids.MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// merge-ranges-across-index-key-references
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class MergeRangesAcrossIndexKeyReferencesProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "merge-ranges-across-index-key-references";
    }

    public override int getId()
    {
        return Ids.MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES;
    }

    /// <summary>
    /// Writes the default through setSpecified with the rendering context. The static getDefault
    /// returns the same "merge" separately, so both need editing together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "merge");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "merge";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public MergeRangesAcrossIndexKeyReferencesProperty(FRenderingContext rc) : base(rc)
    {
    }
}
