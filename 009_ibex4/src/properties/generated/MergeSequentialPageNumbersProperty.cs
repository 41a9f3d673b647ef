/*
 * Defines merge-sequential-page-numbers as a string property that starts at "merge".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// merge-sequential-page-numbers
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class MergeSequentialPageNumbersProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "merge-sequential-page-numbers";
    }

    public override int getId()
    {
        return Ids.MERGE_SEQUENTIAL_PAGE_NUMBERS;
    }

    /// <summary>
    /// The literal passed to setSpecified is repeated in getDefault rather than read from it. Keep
    /// them equal so that the value set at start and the value reported as default agree.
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

    public MergeSequentialPageNumbersProperty(FRenderingContext rc) : base(rc)
    {
    }
}
