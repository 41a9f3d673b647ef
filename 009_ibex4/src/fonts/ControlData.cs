namespace ibex4.fonts;

/**
 * ControlData.as
 *
 * <P>SWFShape controldata</P>
 *
 */
class ControlData
{
	/// <summary>
	/// firstChar starts at -1 so an unset range can be told apart from one starting at character 0.
	/// </summary>
	public int firstChar = -1;
	public int lastChar = 0;
}
