/*
 * Pairs a start and an end SvgPoint; the constructor stores both references as given.
 */
namespace ibex4.svg
{
	internal class SvgSegment
    {
		public SvgPoint start;
		public SvgPoint end;

		public SvgSegment(SvgPoint st, SvgPoint nd)
		{
			this.start = st;
			this.end = nd;
		}
	}
}
