/*
 * Turns an SVG node's paint attribute into a brush object, or null when nothing should be painted.
 * make reads the paint value, falling back to black for fill and none for stroke. It works out one
 * opacity factor and then picks a branch: none or empty gives null, currentColor gives black, a
 * url(...) reference goes to makeGradientBrush, and anything else becomes a solid colour. Gradient
 * brushes are cached in the node's SvgInfo.gradients map under the referenced name. Later
 * references to the same name return the stored object instead of building a new one.
 */
using System;
using ibex4.logging;
using ibex4.svg.nodes;
using ibex4.svg.properties;
using ibex4.utils.helpers;

namespace ibex4.svg.brushes {
    
    internal abstract class BrushFactory {

        public static IIbexBrush make(FSvgNode node, String attr_name, String attr_opacity_name) {
            // The default depends on which attribute is asked for; any name other than fill or
            // stroke keeps the empty default, which falls into the null branch below when the node
            // gives no value.
            string default_color = "";
            if (Svg.Fill.Equals(attr_name)) {
                default_color = "black";
            }
            else if (Svg.Stroke.Equals(attr_name)) {
                default_color = "none";
            }
            string specified = node.getStringInherited(attr_name, default_color);

            // Opacity stays 1 unless attr_opacity_name is the fill-opacity or stroke-opacity name;
            // any other name leaves it at full opacity.
            float opacity = 1f;
            if (Svg.FillOpacity.Equals(attr_opacity_name)) {
                if ((node.getHas(Svg.FillOpacity)) && (node.getHas(Svg.Opacity))) {
                    // When both the specific and the general opacity are present they multiply,
                    // e.g. fill-opacity 0.5 with opacity 0.8 gives 0.4.
                    opacity = (node.getFillOpacity().getFloat() * node.getOpacity().getFloat());
                }
                else if (node.getHas(Svg.FillOpacity)) {
                    opacity = node.getFillOpacity().getFloat();
                }
                else {
                    // With no specific opacity, the node's general opacity value is used, whether
                    // or not getHas reports it as present.
                    opacity = node.getOpacity().getFloat();
                }
            }
            if (Svg.StrokeOpacity.Equals(attr_opacity_name)) {
                if ((node.getHas(Svg.StrokeOpacity)) && (node.getHas(Svg.Opacity))) {
                    opacity = (node.getStrokeOpacity().getFloat() * node.getOpacity().getFloat());
                }
                else if (node.getHas(Svg.StrokeOpacity)) {
                    opacity = node.getStrokeOpacity().getFloat();
                }
                else {
                    opacity = node.getOpacity().getFloat();
                }
            }

            // The literal is on the left, so a null value reaches the null check without throwing;
            // none, null and empty all mean no brush.
            if (("none".Equals(specified)) || (specified == null) || (specified.Length == 0)) {
                // fill not set
                return null;
            }
            // The fourth argument is the node's own fill-opacity value, kept apart from the
            // combined opacity worked out above.
            if (("currentColor".Equals(specified)) || (specified == null) || (specified.Length == 0)) {
                // currentColor is currently ignored
                return new IbexSolidBrush(node, "black", opacity, node.getFillOpacity().getFloat());
            }
            // Only a value beginning exactly with url( is treated as a gradient or pattern
            // reference; everything else is handed to the colour parser.
            if (specified.StartsWith("url(")) {
                return makeGradientBrush(node, specified, opacity);
            }
            else {
                return new IbexSolidBrush(node, specified, opacity, node.getFillOpacity().getFloat());
            }
        }

        /// <summary>
        /// Trims, then removes a leading url(, a leading # and a trailing ), each only if present,
        /// so url(#g1) and #g1 both give g1.
        /// </summary>
        private static String getGradientName(String specified) {
            specified = specified.Trim();
            if (specified.StartsWith("url(")) {
                specified = StringHelper.removeLeading(specified, "url(");
            }
            if (specified.StartsWith("#", true, System.Globalization.CultureInfo.InvariantCulture)) {
                specified = StringHelper.removeLeading(specified, "#");
            }
            if (specified.EndsWith(")", true, System.Globalization.CultureInfo.InvariantCulture)) {
                specified = StringHelper.removeLast(specified, ")");
            }
            return specified;
        }

        /// <summary>
        /// Returns null when there is no SvgInfo, no tree, no node with that name, or a node that
        /// is neither kind of gradient. Only successfully built brushes are cached.
        /// </summary>
        private static IIbexBrush makeGradientBrush(FSvgNode node, String specified, float opacity) {
            SvgInfo svg_out = node.getInfo();
            if (svg_out == null) {
                return null;
            }

            specified = getGradientName(specified);
            if (svg_out.gradients.ContainsKey(specified)) {
                // A cached brush is returned as stored, carrying the opacity it was given when
                // first built rather than this call's opacity.
                return (IbexGradientBrush)svg_out.gradients.getObject(specified);
            }

            SvgTree svg_tree = svg_out.tree;
            if (svg_tree == null) {
                return null;
            }

            FSvgNode node_grad = svg_tree.findGradient(specified);

            if (node_grad == null) {
                Logger.getLogger().info("failed to find gradient or pattern \""+specified+"\"");
                return null;
            }

            // A linear brush gets its end points and transform from the gradient node; a radial
            // brush reads its own geometry in its constructor.
            if (node_grad is LinearGradientNode) {
                IbexLinearGradientBrush pdf_gradient = new IbexLinearGradientBrush((LinearGradientNode)node_grad);
                pdf_gradient.x1 = node_grad.getX1();
                pdf_gradient.x2 = node_grad.getX2();
                pdf_gradient.y1 = node_grad.getY1();
                pdf_gradient.y2 = node_grad.getY2();
                GradientTransformProperty grad_transform = node_grad.getGradientTransformProperty();
                pdf_gradient.gradientTransform = grad_transform.getTransform();
                pdf_gradient.opacity = opacity;
                svg_out.gradients.setObject(specified, pdf_gradient);
                return pdf_gradient;
            }
            else if (node_grad is RadialGradientNode) {

                IbexRadialGradientBrush pdf_gradient = new IbexRadialGradientBrush((RadialGradientNode)node_grad);
                GradientTransformProperty grad_transform = node_grad.getGradientTransformProperty();
                pdf_gradient.gradientTransform = grad_transform.getTransform();
                // The brush is stored before its opacity is set; the map holds the same object, so
                // the cached entry still ends up with the opacity.
                svg_out.gradients.setObject(specified, pdf_gradient);

                pdf_gradient.opacity = opacity;
                return pdf_gradient;
            }
            else {
                return null;
            }
        }
    }
}
