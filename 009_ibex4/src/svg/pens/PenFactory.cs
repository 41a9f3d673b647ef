using ibex4.svg.nodes;
using ibex4.svg.properties;
namespace ibex4.svg.pens
{
	internal abstract class PenFactory
	{
		/// <summary>
		/// Returns null when the paint is "none", empty or missing, or when a stroke pen's width is 0.
		/// Fill defaults to black and stroke defaults to none.
		/// </summary>
		public static IbexPen? make(FSvgNode node, string attr_name, string attr_opacity_name)
		{
			string attr = "";
			if (Svg.Fill.Equals(attr_name))
			{
				attr = "black";
			}
			else if (Svg.Stroke.Equals(attr_name))
			{
				attr = "none";
			}
			string fill_val = node.getStringInherited(attr_name, attr);

			if ("none".Equals(fill_val) || fill_val == null || fill_val.Length == 0)
			{
				return null;
			}

			float opacity = 1;
			if (Svg.FillOpacity.Equals(attr_opacity_name))
			{
				opacity = node.getFillOpacity().getFloat();
			}
			if (Svg.StrokeOpacity.Equals(attr_opacity_name))
			{
				opacity = node.getStrokeOpacity().getFloat();
			}

			// The stroke width applies to fill pens too; a zero stroke width suppresses only
			// the stroke.
			float width = node.getStrokeWidth();

			if (width == 0 && Svg.Stroke.Equals(attr_name))
			{
				return null;
			}
			StrokeDashArrayProperty dash = node.getStrokeDashArrayProperty();
			float[]? dash_array = null;
			if (!dash.getIsNone())
			{
				dash_array = dash.getArray();
			}

			string linecap = node.getStrokeLineCapProperty().getString();
			string linejoin = node.getStrokeLineJoinProperty().getString();
			float miter_limit = node.getStrokeMiterLimitProperty();

			if ("currentColor".Equals(fill_val) || fill_val == null || fill_val.Length == 0)
			{
				return new IbexPen("black", width, opacity, dash_array, linecap, linejoin, miter_limit);
			}

			// Paint-server references draw as black.
			if (fill_val.StartsWith("url("))
			{
				return new IbexPen("black", width, opacity, dash_array, linecap, linejoin, miter_limit);
			}

			return new IbexPen(fill_val, width, opacity, dash_array, linecap, linejoin, miter_limit);
		}
	}
}
