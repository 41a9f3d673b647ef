/*
 * Document page modes matching PDF's choices: none, outlines, thumbs, or fullscreen.
 */
namespace ibex4.constants
{
	internal enum ePageMode
	{
		none, outlines, thumbs, fullscreen
	}
}
