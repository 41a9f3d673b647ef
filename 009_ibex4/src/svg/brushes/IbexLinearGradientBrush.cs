using ibex4.color;
using ibex4.svg.nodes;

namespace ibex4.svg.brushes
{
    /// <summary>
    /// Builds a linear gradient brush from its node: the stop colours and stop positions go into an
    /// SvgColorBlend, and BrushFactory sets the end points afterwards.
    /// </summary>
    internal class IbexLinearGradientBrush : IbexGradientBrush
    {

        private SvgColorBlend _color_blend = new SvgColorBlend();

        public IbexLinearGradientBrush(LinearGradientNode gradient)
        {
            // Runs first so that units and stops taken from a referenced gradient are seen by the
            // reads below.
            addAttributesAndChildrenFromXREF_LINK(gradient);
            _gradient_units = gradient.getString("gradientUnits", "objectBoundingBox");
            foreach (var item in gradient.getChildren()) {
                if (item is StopNode) {
                    string str = item.getStopColor();
                    float off = item.getOffset().getFloat();
                    // Offsets without a trailing % are scaled to percent, e.g. 0.5 becomes 50;
                    // offsets written with % keep the value getFloat returns.
                    if (!item.getOffset().getSpecified().EndsWith("%")) {
                        off = (off * 100f);
                    }
                    // Colour and position are pushed together, so the same index in both lists
                    // describes one stop.
                    _color_blend.colors.push_back(ColorFactory.make(str));
                    _color_blend.positions.push_back(off);
                }
            }
        }

        public SvgColorBlend getColorBlend()
        {
            return (_color_blend);
        }
    }
}
