/*
 * Base for PDF annotation dictionaries whose rectangle is derived from where the annotated content
 * was placed. Placement records are collected during layout. UpdatePlacementRecordsFromTransforms
 * converts them into transformed records, and UpdateCornersFromPlacementRecords then merges those
 * into one bounding box in Corners, scaled by 0.001. The two updates must run in that order.
 * Subclasses fill the dictionary in makePDFObjects and call setFieldsInBaseClass for the shared
 * entries.
 */
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using System;
using System.Linq;

namespace ibex4.destinations.pdf
{
    abstract class FAnnotation : PDFDictionary
    {
        // we need the corners to be always accessible in case they are used in the Info dictionary of the root
        // element for the annot. This array should be updated to the same data as that which appears in the 
        // boxbounding box when doing the makePDFObjects call.
        protected float[] Corners = new float[4];
        public IStructureStackable ParentStructElem;

        /// <summary>
        /// Untransformed placements. ClearPlacementRecords empties only this list, not
        /// TransformedPlacementRecords.
        /// </summary>
        ExtendedList<FPlacementRecord> PlacementRecords = new ExtendedList<FPlacementRecord>();
        public ExtendedList<FTransformedPlacementRecord> TransformedPlacementRecords = new ExtendedList<FTransformedPlacementRecord>();
        public FAnnotation(FPDFObjectNum InNumber) : base(InNumber)
        {
        }
        public void ClearPlacementRecords()
        {
            PlacementRecords.clear();
        }
        public void addPlacementRecord(FPlacementRecord topr)
        {
            PlacementRecords.push_back(topr);
        }

        public abstract void cachePropertiesOfSourceObject(
            FRenderingContext rc,
            ObjectWithAttributes other);
        public abstract void makePDFObjects(FRenderingContext rc,
            ExtendedList<object> objs);

        /// <summary>
        /// Every annotation gets /Type /Annot. The /F entry with value 4 is added only for PDF/A or
        /// PDF/X output.
        /// </summary>
        protected void setFieldsInBaseClass(FRenderingContext rc)
        {
            addEntry(Names.TYPE, Names.ANNOT);
            if (rc.CreatingPDFA() || rc.CreatingPDFX())
            {
                addEntry(Names.F, new PrimitiveInteger(4));
            }
        }

        /// <summary>
        /// Rebuilds TransformedPlacementRecords, one per placement record and in the same order.
        /// When there are no placement records, it returns before clearing, so any earlier
        /// transformed records, and corners built from them, stay in place.
        /// </summary>
        public void UpdatePlacementRecordsFromTransforms()
        {
            if (PlacementRecords.Count == 0)
            {
                return;
            }
            TransformedPlacementRecords.clear();
            foreach (FPlacementRecord record in PlacementRecords)
            {
                int h = record.HeightMPS;
                int intrinsic_offset = record.LocalSpaceStartOffset;
                int LocalSpaceOffset = record.LocalSpaceBeforeOffset;
                float font_size = record.CachedFontSize;
                int eff_width = record.WidthMPS;
                FTransform word_transform = record.Transform;
                FTransformedPlacementRecord ptrec = new FTransformedPlacementRecord(
                    intrinsic_offset,
                    LocalSpaceOffset,
                    font_size,
                    eff_width,
                    h,
                    word_transform);
                TransformedPlacementRecords.push_back(ptrec);
            }
        }
        /// <summary>
        /// Computes the union of the boxes of all transformed records. Min and Max sort each pair
        /// of coordinates, because the top-left y is the larger value and a transform may swap the
        /// pair further. Example: one record with top-left (1000,-2000) and bottom-right
        /// (5000,-14000) gives Corners 1000, -14000, 5000, -2000, which become 1, -14, 5, -2 after
        /// scaling. With no records, all four corners stay 0.
        /// </summary>
        public void UpdateCornersFromPlacementRecords()
        {
            Corners[0] = Corners[1] = Corners[2] = Corners[3] = 0.0f;
            bool is_first = true;

            foreach (FTransformedPlacementRecord atr in TransformedPlacementRecords)
            {
                XY re = atr.getTopLeft();
                XY lj = atr.getBottomRight();
                if (is_first)
                {
                    is_first = false;
                    Corners[0] = Math.Min(re.ax,lj.ax);
                    Corners[1] = Math.Min(re.ay,lj.ay);
                    Corners[2] = Math.Max(re.ax, lj.ax);
                    Corners[3] = Math.Max(re.ay, lj.ay);
                }
                else
                {
                    Corners[0] = Math.Min(Corners[0], Math.Min(re.ax,lj.ax));
                    Corners[1] = Math.Min(Corners[1], Math.Min(re.ay,lj.ay));
                    Corners[2] = Math.Max(Corners[2], Math.Max(re.ax,lj.ax));
                    Corners[3] = Math.Max(Corners[3], Math.Max(re.ay,lj.ay));
                }
            }
            // Scales by 0.001, the same factor that BBox.fromMos divides by.
            for (int rrt = 0; rrt < Corners.Length; rrt++)
            {
                Corners[rrt] *= (float)0.001;
            }
        }
        /// <summary>
        /// After UpdateCornersFromPlacementRecords, Corners[3] is the largest y. The cast truncates
        /// toward zero, so -2.7 becomes -2.
        /// </summary>
        public int getMaxY()
        {
            if (Corners != null && Corners.Length == 4)
            {
                return (int)Corners[3];
            }
            return 0;
        }
    }
    struct BBox
    {
        public float llx;
        public float lly;
        public float urx;
        public float ury;
        public float getWidth()
        {
            return (urx - llx);
        }
        /// <summary>
        /// Height takes the absolute value, so the order of lly and ury does not matter. Width does
        /// not, and it is negative when urx is less than llx.
        /// </summary>
        public float getHeight()
        {
            return Math.Abs(ury - lly);
        }
        /// <summary>
        /// Rounds each coordinate to the given number of decimals at the /1000 scale and stores it
        /// back at the original scale. Example: urx 12345.6 with decimals 1 becomes 12.3456, rounds
        /// to 12.3 and is stored as about 12300.
        /// </summary>
        public void round(int decimals)
        {
            urx = (float)Math.Round(urx / (1000.0f), decimals)*1000;
            llx = (float)Math.Round(llx / (1000.0f), decimals)*1000;
            lly = (float)Math.Round(lly / (1000.0f), decimals)*1000;
            ury = (float)Math.Round(ury / (1000.0f), decimals)*1000;
        }
        /// <summary>
        /// Returns a copy with every coordinate divided by 1000; because BBox is a struct, this
        /// instance is unchanged.
        /// </summary>
        public BBox fromMos()
        {
            BBox rv = this;
            rv.urx /= 1000.0f;
            rv.llx /= 1000.0f;
            rv.lly /= 1000.0f;
            rv.ury /= 1000.0f;
            return rv;
        }
    }

}
