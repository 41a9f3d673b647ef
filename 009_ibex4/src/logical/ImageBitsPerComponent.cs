/*
 * Bits per image component. Each named value equals its bit count, so casting to int gives the
 * number; Unknown is zero.
 */
namespace ibex4.logical
{
	internal enum ImageBitsPerComponent
	{
		Unknown, One=1, Four=4, Eight=8, Sixteen=16, TwentyFour=24, ThirtyTwo=32,
		FortyEight=48, SixtyFour=64
	}
}
