/*
 * A value stored as a float together with its eUnits unit.
 */
using ibex4.constants;

namespace ibex4.properties
{
	internal struct Len
	{
		public eUnits units;
		public float value;
	}
}
