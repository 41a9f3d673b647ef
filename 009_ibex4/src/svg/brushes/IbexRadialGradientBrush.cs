using System;
using ibex4.color;
using ibex4.svg.nodes;

namespace ibex4.svg.brushes {
    
    /// <summary>
    /// Builds a radial gradient brush from its node. It reads the centre, the radius and the focus,
    /// and collects the stops into an SvgColorBlend; BrushFactory then sets the transform and
    /// opacity.
    /// </summary>
    internal class IbexRadialGradientBrush : IbexGradientBrush {

        public float fx;

        public float fy;

        public float cx;

        public float cy;

        public float r;

        private SvgColorBlend _color_blend = new SvgColorBlend();

        public IbexRadialGradientBrush(RadialGradientNode gradient) {
            addAttributesAndChildrenFromXREF_LINK(gradient);
            _gradient_units = gradient.getString("gradientUnits", "objectBoundingBox");
            cx = gradient.getCX();
            cy = gradient.getCY();
            r = gradient.getR().getFloat();
            // When fx or fy is absent, the focus takes the centre's coordinate, so a gradient with
            // no focus set radiates from cx, cy.
            if (gradient.getHas("fx")) {
                fx = gradient.getFx();
            }
            else {
                fx = cx;
            }
            if (gradient.getHas("fy")) {
                fy = gradient.getFy();
            }
            else {
                fy = cy;
            }

            float dist_x = fx - cx;
            float dist_y = fy - cy;

            float fcx_dist_to_focus = ((float)Math.Sqrt(dist_x * dist_x + dist_y * dist_y));

            foreach(var item in gradient.getChildren()) {
                if (item is StopNode) {
                    string str = item.getStopColor();
                    float off = item.getOffset().getFloat();
                    float opacity = item.getStopOpacity();
                    _color_blend.colors.push_back(ColorFactory.make(str));
                    // Each offset is multiplied by 100, e.g. 0.25 becomes 25, so fractional
                    // offsets land on the same 0 to 100 scale as the linear brush.
                    _color_blend.positions.push_back(off * 100f);
                }
            }
        }

        public SvgColorBlend getColorBlend() {
            return (_color_blend);
        }
    }
}
