using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.svg.properties;
using ibex4.utils.helpers;

using ibex4.renderer;

namespace ibex4.svg.nodes
{
    class LineNode : FSvgNode, IMarkerHost
    {
        public override bool getSupportsTransform()
        {
            return true;
        }

        // IMarkerHost implementation
        public SvgPoint getMarkerPlacementPoint(FRenderingContext rc, ibex4.svg.nodewriters.ESVGMarkerPosition position)
        {
            // Any position other than Start or End, including middle markers, is placed at the
            // start point.
            if (position == ibex4.svg.nodewriters.ESVGMarkerPosition.Start)
            {
                return new SvgPoint(getX1(), getY1());
            }
            else if (position == ibex4.svg.nodewriters.ESVGMarkerPosition.End)
            {
                return new SvgPoint(getX2(), getY2());
            }
            return new SvgPoint(getX1(), getY1());
        }

        /// <summary>
        /// Angle of the line's direction from start to end.
        /// </summary>
        public float getOrientEndAngle()
        {
            SvgPoint end = new SvgPoint(getX2(), getY2());
            SvgPoint start = new SvgPoint(getX1(), getY1());

            return getAngleFrom2Points(start, end);
        }

        /// <summary>
        /// Angle of the line's direction from start to end, the same as the end angle.
        /// </summary>
        public float getOrientStartAngle()
        {
            SvgPoint end = new SvgPoint(getX2(), getY2());
            SvgPoint start = new SvgPoint(getX1(), getY1());

            return getAngleFrom2Points(start, end);
        }

        public override string getTypeName()
        {
            return "line";
        }
    }

    

    class TextNode : FSvgNode
    {
        public override bool getSupportsTransform()
        {
            return true;
        }

        public override bool getSupportsChildren()
        {
            return true;
        }

        /** just a short cut function to insert a<tspan> node containing
			 * the string into the children.
			 * Note this does no white-space processing or anything like that
			 * so should be mainly used for testing */
        public void append(string str)
        {
            // The text is added as a new span child with no whitespace handling.
            var tspan = new TSpanNode();
            tspan.append(str);
            addChild(tspan);
        }

        public override void finialise()
        {
        }

        /** normalise text to have consecutive text-runs merged together
			 *
			 * This is important for texth match-box creation which retains styles */
        public void normalise()
        {
            // step 1) - remove white-space in text nodes.
            var children = getChildren();
            if (ExtendedList<FSvgNode>.empty(children))
            {
                return;
            }

            bool remove_leading_spaces = true;
            // Starting true means spaces at the very start of the first span are treated as
            // following a space and are removed.
            bool prev_had_trailing_space = true;


            ExtendedList<FSvgNode> tspans = children.subset(new ListSelectorIsTspan());
            if (ExtendedList<FSvgNode>.empty(tspans))
            {
                return;
            }

            var newChildren = new ExtendedList<object>();


		 //=====================================================
        // remove leading spaces

            // find the fist span with actual characters...
            foreach (TSpanNode fn in tspans)
            {
                if (remove_leading_spaces)
                {
                    // Keeps trimming in later spans only while each span trims to nothing, so
                    // leading space is removed up to the first span with real characters.
                    remove_leading_spaces = fn.removeLeadingSpaces();
                    if (!fn.empty())
                        newChildren.push_back(fn);
                }
                else
                    newChildren.push_back(fn);
            }

            // copy tspans back
            children.clear();
            children.add_range(newChildren);
            newChildren.clear();

		//=======================================
            // remove consecutive leading spaces mid string, and neutralise any to simple space
            // characters



            foreach (TSpanNode fn in children)
            {

                // The trailing-space state carries from one span to the next, so a space at the
                // end of one span and the start of the next collapses to one.
                prev_had_trailing_space = fn.removeConsecutiveSpaces(prev_had_trailing_space);
                if (!fn.empty())
                    newChildren.push_back(fn);


            }

            children.clear();
            children.add_range(newChildren);

        }

        public override string getTypeName()
        {
            return "text";
        }

        /** Replaces the node children with tspan versions */
        public void setChildren(ExtendedList<TSpanNode> list)
        {
            _children.clear();

            foreach (TSpanNode node in list)
            {
                _children.Add(node);
            }
        }
    }
}
