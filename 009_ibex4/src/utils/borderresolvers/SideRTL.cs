namespace ibex4.utils.borderresolvers
{
    using ibex4.constants;
    using ibex4.formattingobjects;
    using ibex4.logical;

    /**
     * This is paired with FBorders
     */

    internal class SideRTL {
        /**
         * The width of the border for this side of the cell
         */
        public int width_uncollapsed;

        /**
         * The color of the border
         */
        public ibex4.color.FOColour color;

        /**
         * Who supplied the color and border
         */
        public EBorderCollapsedFrom from;

        /**
         * The EBorderStyle
         */
        public EBorderStyle style;

        /**
         * Construct an empty SideRTL. This does not require a FBorders
         */
        public SideRTL() {
            // Only style is set here; width stays 0 and color stays null from field defaults, and
            // from keeps the enum's zero value.
            this.style = EBorderStyle.None;
        }

        /**
         * Construct a SideRTL from some object {@code source} which implements ObjectWithAttributes
         *
         * @param source        The object
         * @param side          The side from which to obtain the SideRTL from in the passed object
         * @param isfrom        Determines if the object is a FOTableColumn (or FOTableColumnPart),
         *                      FOTableCell (or FOTableCellPart), or FOTableRow
         */
        public SideRTL(ObjectWithAttributes source, EBorderSide side, EBorderCollapsedFrom isfrom) {
            this.style = EBorderStyle.None;
            this.width_uncollapsed = 0;
            this.color = null;
            this.from = isfrom;

            // Defaults are set before this call so that an early return on null borders still
            // leaves a usable side: style None, width 0, null color, with from already recorded.
            FBorders borders = source.getBorders();
            if (borders == null) {
                return;
            }

            // Each case copies style, width and color from the same side of FBorders so the three
            // values stay consistent; an unlisted side value falls to default and keeps the None
            // defaults.
            switch (side) {
                case EBorderSide.Top: {
                        this.style = borders.style_top;
                        this.width_uncollapsed = borders.width_top_uncollapsed;
                        this.color = borders.color_top;
                        break;
                    }
                case EBorderSide.Bottom: {
                        this.style =
                            borders.style_bottom;
                        this.width_uncollapsed =
                            borders.width_bottom_uncollapsed;
                        this.color = borders.color_bottom;
                        break;
                    }
                case EBorderSide.Left: {
                        this.style = borders.style_left;
                        this.width_uncollapsed = borders.width_left_uncollapsed;
                        this.color = borders.color_left;
                        break;
                    }
                case EBorderSide.Right: {
                        this.style = borders.style_right;
                        this.width_uncollapsed =
                            borders.width_right_uncollapsed;
                        this.color = borders.color_right;
                        break;
                    }
                default: {
                    break;
                    }
            }
        }


        /**
         * Construct a SideRTL from some object {@code source} which implements ObjectWithAttributes.
         * However, the passed object must have one or more 'attached' borders, and the method must
         * obtain the desired FBorder that is at the passed column_offset.
         *
         * NOTE: This method IS O(n)!
         *
         * @param source            the object
         * @param side              the side from which to obtain the SideRTL from in the passed object
         * @param isfrom            Determines if the object is a FOTableColumn (or FOTableColumnPart),
         *                          FOTableCell (or FOTableCellPart), or FOTableRow
         * @param column_offset     the column offset for the desired FBorder
         */
        public SideRTL(ObjectWithAttributes source,
                            EBorderSide side,
                            EBorderCollapsedFrom isfrom,
                            int column_offset) {
            // The same defaults as the two-argument-side constructor, so both constructors give
            // identical results when no border is found.
            this.style = EBorderStyle.None;
            this.width_uncollapsed = 0;
            this.color = null;
            this.from = isfrom;

            FBorders borders = source.getBorders();
            if (borders == null) {
                return;
            }

            // Only top and bottom walk the FBorders chain to the entry whose column_offset
            // matches; left and right always use the first FBorders in the chain, whatever
            // column_offset is passed.
            if (side == EBorderSide.Top || side == EBorderSide.Bottom) {
                // The walk is linear in the chain length and stops at the first match, so a
                // duplicate column_offset later in the chain is never reached.
                while (borders != null && borders.column_offset !=
                        column_offset) {
                    borders = borders.next;
                }
            }

            // If no entry in the chain matches column_offset, the side keeps style None, width 0
            // and a null color, the same result as having no borders at all.
            if (borders == null) {
                return;
            }

            switch (side) {
                case EBorderSide.Top: {
                        this.style = borders.style_top;
                        this.width_uncollapsed = borders.width_top_uncollapsed;
                        this.color = borders.color_top;
                        break;
                    }
                case EBorderSide.Bottom: {
                        this.style = borders.style_bottom;
                        this.width_uncollapsed =
                                borders.width_bottom_uncollapsed;
                        this.color = borders.color_bottom;
                        break;
                    }
                    case EBorderSide.Left: {
                        this.style = borders.style_left;
                        this.width_uncollapsed = borders.width_left_uncollapsed;
                        this.color = borders.color_left;
                        break;
                    }
                    case EBorderSide.Right: {
                        this.style = borders.style_right;
                        this.width_uncollapsed =
                                borders.width_right_uncollapsed;
                        this.color = borders.color_right;
                        break;
                    }
                default: {
                    break;
                    }
            }
        }

        /**
         * @return True if this side's EBorderStyle is None
         */
        public bool getIsNone() {
            // None and Hidden are tested separately because they are distinct EBorderStyle values,
            // and collapse rules may treat them differently.
            return (this.style == EBorderStyle.None);
        }

        /**
         * @return true if this side's EBorderStyle is Hidden
         */
        public bool getIsHidden() {
            return (this.style == EBorderStyle.Hidden);
        }
   }
}
