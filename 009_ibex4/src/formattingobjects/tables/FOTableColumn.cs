/*
 * Represents a table column as an attribute holder with two computed values, a width proportion
 * and a zero-based column number, both set from outside through setters. A column has no
 * block-progression size, so its height recalculation does nothing. When drawing its background, a
 * column with a transparent background colour takes the parent table's colour if that is not
 * transparent. It writes that colour into its own attribute before BackgroundCreator draws it.
 */
using System;
using ibex4.color;
using ibex4.collections;
using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.creators;
using ibex4.logical;
using ibex4.constants;


namespace ibex4.formattingobjects.tables
{

    class FOTableColumn : ObjectWithAttributes, ICloneable, IAnObjectWithBorders, AReferenceArea
    {
        /// <summary>
        /// Stored as given; nothing here checks its range.
        /// </summary>
        private float _proportion;                                      // Calculated value
        private int _correctColumnNumber;                               // Calculated value as Zero-Based value

        public FOTableColumn(FRenderingContext rc)
            : base(rc)
        {
        }
        public override object Clone()
        {
            return base.Clone();
        }

        public int getCorrectColumnNumberZeroBased()
        {
            return _correctColumnNumber;
        }

        public void setCorrectColumnNumberZeroBased(int zero_based_column_number)
        {
            _correctColumnNumber = zero_based_column_number;
        }

        /// <summary>
        /// Intentionally empty: a column contributes no height of its own.
        /// </summary>
        public override void recalcOwnBPDAfterLockCheck(FRenderingContext rc)
        {

        }

        public override void getBackgroundOnly(FRenderingContext rc, TransformationStack tstack, FSegmentListWrapper segment_list_holder, ExtendedList<object> background_image_list)
        {
            FOColour col = get(Ids.BACKGROUND_COLOR).getColor(this);

            // The table is consulted only when the column itself is transparent, so a column
            // colour always wins.
            if (col.getIsTransparent())
            {
                Object o = getParent();
                
                if (o is FOTable)
                {
                    FOTable tab = (FOTable)o;
                    col = tab.get(Ids.BACKGROUND_COLOR).getColor(tab);

                    // Writing the colour onto the column makes later reads of its background
                    // return the table colour without this lookup.
                    if (!col.getIsTransparent())
                    {
                        // Background comes from the parent table
                        setAttribute(Ids.BACKGROUND_COLOR, col);
                    }
                }
            }

            BackgroundCreator creator = new BackgroundCreator(rc, this, segment_list_holder, background_image_list);
            // A column covers a single column, so the range is 0 to 0.
            creator.createBackground(rc, tstack, this, 0, 0);
        }

        public void setProportion(float value)
        {
            _proportion = value;
        }

        public float getProportion()
        {
            return _proportion;
        }


        public override string getDescriptionForErrorMessages()
        {
            return "table-column";
        }
    }


}
