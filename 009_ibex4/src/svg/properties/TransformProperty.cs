/*
 * Parses the node's transform attribute once, with SvgTransform.make. getTransform returns a fresh
 * default SvgTransform when no transform was parsed, so it never returns null.
 */
using ibex4.svg.nodes;


namespace ibex4.svg.properties
{
	internal class TransformProperty
	{
		private SvgTransform _transform;

		public TransformProperty(FSvgNode node)
		{
			string val = node.getString("transform");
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
