/*
 * Plain set of six public float fields with no behavior.
 */
namespace ibex4.svg
{
    internal class ArcParameters
    {
		public float CorrRx;
		public float CorrRy;
		public float Cx;
		public float Cy;
		public float AngleStart;
		public float AngleExtent;
	}
}
