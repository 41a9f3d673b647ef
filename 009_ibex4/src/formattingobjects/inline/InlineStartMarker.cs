/*
 * Marker placed where an inline starts. Its width is its start padding plus, when the start border
 * is retained, the start border width.
 */
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.logging;
using ibex4.constants;


namespace ibex4.formattingobjects.inline {
    class InlineStartMarker : InlineStartOrContinueMarker, IPDFWritable {
        public InlineStartMarker(FRenderingContext rc, FOInline owner)
            : base(rc, owner)   {
            // Id and index-key attributes are copied only when they are set directly on the
            // inline, not when they are inherited.
            if (owner != null) {
                if (owner.GetHasPropertyNotInherited(Ids.ID) ||
                    owner.GetHasPropertyNotInherited(Ids.INDEX_KEY)) {
                    appendAttributesFrom(owner);
                }
            }
        }

        public static InlineStartMarker create(FRenderingContext rc, BlockLevelNode parent, FOInline the_inline) {
            InlineStartMarker start_marker = new InlineStartMarker(rc, the_inline);
            start_marker.setParent(parent);
            start_marker.appendAttributesFrom(the_inline);
            // Traits are calculated only after the space-start attributes are removed, and the
            // width is then measured with no preceding node on the line.
            start_marker.removeSpaceStartAttributes().calcTraits();
            start_marker.calculateWidth(rc, null);
            return start_marker;
        }

        protected override bool getAlwaysRetainStartBorder() {
            return true;
        }


        public override void calculateWidth(FRenderingContext rc, 
            FInlineLevelNode previousOnLine) {
            // Example: padding 2000 and a retained start border of 500 give allocation and content
            // widths of 2500; without the retained border, both are 2000.
            allocation_ipd = padding_left;

            if (_retain_start_border)
            {
                allocation_ipd += getBorderStartWidth();
            }

            content_ipd = allocation_ipd;
        }


        public virtual IPDFWriter getWriter() {
            return WriterFactory.inlineStartMarkerWriter;
        }


    }

}
