/*
 * Holds where one piece of annotated content sits in its local space and how to map it onto the
 * page. FPlacementRecord is the raw input. FTransformedPlacementRecord turns its offsets and size
 * into top-left and bottom-right points and runs them through the transform.
 */
using ibex4.logical;

namespace ibex4.destinations.pdf
{
    class FPlacementRecord
    {
        public int LocalSpaceStartOffset;
        public int LocalSpaceBeforeOffset;
        public int WidthMPS;
        public int HeightMPS;
        public FTransform Transform;
        /// <summary>
        /// Defaults to 12 when not set; the value is only copied into the transformed record.
        /// </summary>
        public float CachedFontSize = 12.0f;
    }
    class FTransformedPlacementRecord
    {
        private int LocalSpaceOffsetStart;
        private int LocalSpaceOffsetBefore;
        public int Width;
        private int Height;
        private float FontSize;
        private XY TopLeft;
        private XY BottomRight;
        private FTransform Transform;

        public FTransformedPlacementRecord(int local_space_offset_start,
                                    int local_space_offset_before,
                                    float font_size,
                                    int width,
                                    int height,
                                    FTransform word_transform)
        {
            LocalSpaceOffsetStart = local_space_offset_start;
            LocalSpaceOffsetBefore = local_space_offset_before;
            FontSize = font_size;
            Width = width;
            Height = height;
            Transform = word_transform;
            Recalc();
        }
        /// <summary>
        /// Top-left is (start, -before) and bottom-right is (start+width, -before-height). Example:
        /// start 0, before 2000, width 5000 and height 12000 give (0,-2000) and (5000,-14000)
        /// before Transform is applied. With no Transform the points stay as computed.
        /// </summary>
        void Recalc()
        {
            TopLeft = new XY(LocalSpaceOffsetStart,-LocalSpaceOffsetBefore);
            BottomRight = new XY(LocalSpaceOffsetStart + Width, -LocalSpaceOffsetBefore - Height);
            if (Transform != null)
            {
                Transform.transformPoint(TopLeft);
                Transform.transformPoint(BottomRight);
            }
        }
        /// <summary>
        /// Each getter recomputes both points instead of returning the ones built in the
        /// constructor.
        /// </summary>
        public XY getTopLeft()
        {
            Recalc();
            return TopLeft;
        }
        public XY getBottomRight()
        {
            Recalc();
            return BottomRight;
        }
    }
}
