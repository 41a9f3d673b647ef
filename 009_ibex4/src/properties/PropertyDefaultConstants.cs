namespace ibex4.properties;

/***
 * Class "PropertyDefaultConstants" contains constants that represent default
 * layout property values. These are these values that are "inherited" by
 * all tag streams within a tag tree in absense of a property value for value
 * in an ancestor tag stream.
 * Created June 21 2010.
 */
internal abstract class PropertyDefaultConstants
{
    /***
     * Gets the default font size.
     * Created June 21 2010.
     */
    public const float DEFAULT_FONT_SIZE_PTS = 12f;

}
