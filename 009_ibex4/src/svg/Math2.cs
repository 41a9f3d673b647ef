/*
 * Small numeric helpers; most just forward to System.Math, and the angle conversions return float.
 */
using System;

namespace ibex4.svg
{
    internal abstract class Math2
    {
		public static double Acos(double value)
		{
			// Clamping keeps a rounding error such as 1.0000001 from producing NaN; it returns 0
			// instead.
			return Math.Acos(Math.Max(-1.0, Math.Min(1.0, value)));
		}

		public static double Pow(double value, double power)
		{
			return Math.Pow(value, power);
		}

		public static float toRadians(double angle)
		{
			return (float)(angle * Math.PI / 180.0);
		}

		public static float toDegrees(double radians)
		{
			return (float)(radians * 180.0 / Math.PI);
		}

		public static double Tan(double value)
		{
			return Math.Tan(value);
		}

		public static double Atan2(double dy, double dx)
		{
			return Math.Atan2( dy, dx);
		}
	}
}
