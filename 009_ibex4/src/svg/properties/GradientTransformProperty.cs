/*
 * Parses the node's gradientTransform attribute once, with SvgTransform.make. getTransform returns
 * a fresh default SvgTransform when the attribute is absent or empty, so it never returns null.
 */
using ibex4.svg.nodes;


namespace ibex4.svg.properties
{
	internal class GradientTransformProperty
	{
		private SvgTransform _transform;

		public GradientTransformProperty(FSvgNode node)
		{
			string val = node.getString("gradientTransform");
			if (val != null && val.Length > 0)
			{
				_transform = SvgTransform.make(val);
			}
		}

		public SvgTransform getTransform()
		{
			if (_transform == null)
			{
				return new SvgTransform();
			}
			else
			{
				return _transform;
			}
		}
	}
}
