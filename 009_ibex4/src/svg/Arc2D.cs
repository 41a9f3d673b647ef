/*
 * Plain holder for an arc given by x, y, width and height, a start angle and an extent in degrees,
 * and an arc_types value. The constructor copies its arguments straight into the fields.
 */
namespace ibex4.svg
{
    internal class Arc2D
	{
        public arc_types type;
		public float x;
		public float y;
		public float width;
		public float height;
		public float angle_start_degrees;
		public float angle_extent_degrees;

		public Arc2D(float ax, float ay, float aw, float ah,  float astart, float aextent, arc_types atype)
		{
			this.type = atype;
			this.x = ax;
			this.y = ay;
			this.width = aw;
			this.height = ah;
			this.angle_start_degrees = astart;
			this.angle_extent_degrees = aextent;
		}
	}
	
}
