/*
 * A mutable float point. offset moves it in place, and the copy constructor makes an independent
 * copy.
 */
namespace ibex4.logical
{
	class XYF
	{
		public float ax;
		public float ay;

		public XYF()
		{
		}

		public XYF(XYF rhs)
		{
			ax = rhs.ax;
			ay = rhs.ay;
		}

		public XYF(float argx, float argy)
		{
			ax = argx;
			ay = argy;
		}

		public void offset(float dx, float dy)
		{
			ax += dx;
			ay += dy;
		}
	};
}
