/*
 * Components per pixel, from One to Four, with values equal to the count; Unknown is zero.
 */
namespace ibex4.logical
{
	internal enum ImageComponents
	{
		Unknown, One=1, Two, Three, Four
	}
}
