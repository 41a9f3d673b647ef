/*
 * Common base for linear and radial gradient brushes. It holds the gradient units, the line end
 * points, the transform and the opacity, which BrushFactory fills in after construction.
 * addAttributesAndChildrenFromXREF_LINK lets a gradient take its attributes and stops from another
 * gradient named by its xlink:href. Subclass constructors call it before reading anything from the
 * node.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.svg.nodes;

namespace ibex4.svg.brushes {

    internal abstract class IbexGradientBrush : IIbexBrush {
        
        /// <summary>
        /// Set by each subclass constructor from the gradientUnits attribute, with
        /// objectBoundingBox as the default.
        /// </summary>
        protected string _gradient_units;

        public float x1;

        public float x2;

        public float y1;

        public float y2;

        public SvgTransform gradientTransform;

        public float opacity = 1f;

        /****
         * linearGradient attributes
         *****/

        private static ExtendedList<string> linearGradientAttributes = new ExtendedList<string>() { "gradientUnits", "gradientTransform", "spreadMethod", "x1", "x2", "y1", "y2" };

        /****
         * radialGradient attributes
         *****/

        private static ExtendedList<string> radialGradientAttributes = new ExtendedList<string>() { "cx", "cy", "fr", "fx", "fy", "gradientUnits", "gradientTransform", "r", "spreadMethod" };


        public string getGradientUnits() {
            return _gradient_units;
        }

        /// <summary>
        /// Changes the node in place. A referenced attribute is copied only if it is on the list
        /// for this gradient kind and the node lacks it. Stop children are copied only when the
        /// node has none. Only the directly referenced gradient is read; its own reference is not
        /// followed here.
        /// </summary>
        protected void addAttributesAndChildrenFromXREF_LINK(FSvgNode gradient) {
            if (gradient == null) {
                return;
            }
            ExtendedMap<string, string> grd_attributes = gradient.getAttributes();
            if (grd_attributes == null) {
                return;
            }
            string ref_name = grd_attributes["xlink:href"];
            if ((ref_name == null) || (ref_name.Length == 0)) {
                return;
            }
            // Only local references of the form #name are followed; any other value leaves the
            // node unchanged.
            if (!ref_name.StartsWith("#", true, System.Globalization.CultureInfo.InvariantCulture)) {
                return;
            }
            // Drops the leading #, e.g. #base becomes base, which is the name findGradient is
            // given.
            string gradient_name = ref_name.Substring(1, ref_name.Length - 1);
            FSvgNode ref_gradient = gradient.getInfo().tree.findGradient(gradient_name);

            ExtendedList<string> list;
            // Any node that is not linear is matched against the radial attribute list.
            if (gradient is LinearGradientNode) {
                list = linearGradientAttributes;
            }
            else {
                list = radialGradientAttributes;
            }

            if (ref_gradient != null) {
                ExtendedMap<string, string> ref_attributes = ref_gradient.getAttributes();
                if (ref_attributes != null) {
                    foreach (var grad in ref_attributes) {
                        string name = grad.Key;
                        if (list.contains(name)) {
                            // Attributes already on the node win, so a local x1 overrides the
                            // referenced one.
                            if (grd_attributes != null && !grd_attributes.ContainsKey(name)) {
                                string val = grad.Value;
                                grd_attributes.Add(name, val);
                            }
                        }
                    }
                }
                if (gradient.getChildren().Count == 0) {
                    foreach(FSvgNode ref_node in ref_gradient.getChildren()) {
                        gradient.addChild(ref_node);
                    }
                }
            }
        }
    }
}
