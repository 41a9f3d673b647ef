/*
 * Defines merge-pages-across-index-key-references as a string property that starts at "merge".
 * getName forwards to the static getPropertyName, so instance and static lookups give the same
 * text.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// merge-pages-across-index-key-references
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class MergePagesAcrossIndexKeyReferencesProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "merge-pages-across-index-key-references";
    }

    public override int getId()
    {
        return Ids.MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES;
    }

    /// <summary>
    /// initialise and getDefault repeat the literal "merge" independently, so a change to the
    /// default has to be made in both places.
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

    public MergePagesAcrossIndexKeyReferencesProperty(FRenderingContext rc) : base(rc)
    {
    }
}
