/*
 * Defines score-spaces as a string property initialised to the text "true" rather than a boolean.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// score-spaces
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class ScoreSpacesProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "score-spaces";
    }

    public override int getId()
    {
        return Ids.SCORE_SPACES;
    }

    /// <summary>
    /// The "true" stored here matches the separate literal in getDefault, so keep the two the same.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "true");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "true";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public ScoreSpacesProperty(FRenderingContext rc) : base(rc)
    {
    }
}
