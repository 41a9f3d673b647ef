namespace ibex4.svg
{
    enum SvgTransformType
    {
        /// <summary>
        /// SVG transform function kinds.
        /// </summary>
        Unknown, Matrix, Translate, Scale, Rotate,
        SkewX, SkewY
    }

	enum arc_types {
		open,
		chord, //Close the path between the ends of the arc
		pie //Close the path to the centre
	};
}
