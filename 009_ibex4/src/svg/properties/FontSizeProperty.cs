/*
 * The font-size as text, default "10.0". The base class appends "pt" to bare numbers, and
 * getString relabels a px suffix as pt without scaling it.
 */
using ibex4.svg.nodes;

namespace ibex4.svg.properties
{
	internal class FontSizeProperty : StringProperty
	{
		public FontSizeProperty(FSvgNode node)
			: base("font-size", node, "10.0", "pt", Inheritance.INHERITED)
		{
		}
		public override string getString()
		{
			string val = base.getString();
			if (val.EndsWith("px"))
			{
				val = val.Substring(0, val.Length - 2) + "pt";
			}

			return val;
		}
	}
}
