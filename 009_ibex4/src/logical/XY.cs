/*
 * A mutable integer point. offset moves it in place, and the copy constructor makes an independent
 * XY.
 */
namespace ibex4.logical
{
	class XY 
	{
		public int ax, ay;
		public XY()
		{
		}

		public XY(XY rhs)
		{
			ax = rhs.ax;
			ay = rhs.ay;
		}

		public XY(int argx, int argy)
		{
			ax = argx;
			ay = argy;
		}

		public void offset(int dx, int dy)
		{
			ax += dx;
			ay += dy;
		}
	};
}
