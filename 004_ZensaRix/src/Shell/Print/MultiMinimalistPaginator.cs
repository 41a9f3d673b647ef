/*
 * Prints label controls several to a page, each page being a single row. Each cell is one
 * outer-container size wide, converted from millimetres to WPF units, with a fixed gap column
 * between neighbouring labels. The constructor derives the page width from the number of labels
 * per row. PageCount rounds up so a partial last row still gets its own page. GetPage builds a
 * fresh Grid for the requested page, passes each label through the inherited PerformTransform,
 * then measures and arranges the result before wrapping it in a DocumentPage. The label list, the
 * option objects and the page visual are held by the base paginator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Shell.Print
{
    public class MultiMinimalistPaginator : MinimalistPaginator
    {
        private int numberOfColumns;
        private double gapWidth;
        private int captionFontSize;
        /// <summary>
        /// Size of one label cell in WPF units, taken from the outer container's millimetre size.
        /// </summary>
        private Size unitSize;
        public MultiMinimalistPaginator(IList<UserControl> labels, PrintOptionsOuterContainer optionsOuter, PrintOptionsInner optionsInner, int numberOfColumns, double columnGap)
            : base(labels, optionsOuter, optionsInner)
        {
            // Example: a 50 mm wide label gives 50 * 96 / 25.4 ≈ 188.98 units.
            unitSize = new Size(WpfUnits.MmToDots(optionsOuter.Width), WpfUnits.MmToDots(optionsOuter.Height));
            gapWidth = WpfUnits.MmToDots(columnGap);
            this.numberOfColumns = numberOfColumns;
            // Example: 3 columns of 50 mm labels with a 2 mm gap give 3 * 188.98 + 2 * 7.56 ≈
            // 582.06 units of width. The height is a single label's height, because each page
            // holds one row.
            PageSize = new Size(unitSize.Width * numberOfColumns + gapWidth * (numberOfColumns - 1), unitSize.Height);
        }

        public override int PageCount 
        {
            // Example: 7 labels in 3 columns leave a remainder of 1, giving 2 + 1 = 3 pages, while
            // 6 labels give exactly 2.
            get
            {
                //if there is a reminder, create 1 more page to accomodate for it
                if (labels.Count % numberOfColumns != 0)
                    return (labels.Count / numberOfColumns) + 1;
                return labels.Count / numberOfColumns;
            }
        }
        /// <summary>
        /// Defers to the base paginator unchanged.
        /// </summary>
        public override bool IsPageCountValid { get { return base.IsPageCountValid; } }
        public override DocumentPage GetPage(int pageNumber)
        {
            // Pages are zero-based. With 3 columns, page 2 starts at label 6.
            int startingLabelIndex = pageNumber * numberOfColumns;
            
            // Negative pages and pages whose first label lies past the end return
            // DocumentPage.Missing. With 7 labels and 3 columns, page 3 starts at index 9, and 10
            // > 7.
            if (pageNumber < 0 || (startingLabelIndex + 1) > labels.Count)
            {
                return DocumentPage.Missing;
            }

            UserControl control = new UserControl();
            Grid containingGrid = new Grid();
            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = GridLength.Auto;
            containingGrid.RowDefinitions.Add(rowDef);

            // Picks labels by index. The last page can be short: page 2 of 7 labels in 3 columns
            // gets only label 6, so it has one column and no gap.
            UserControl[] subSet = labels.Where((UserControl f, int i) => (i >= startingLabelIndex && i < startingLabelIndex + numberOfColumns)).ToArray();
            // Tracks the next free grid column. Because gaps sit between labels, labels land on
            // columns 0, 2, 4 and so on.
            int gridColIndex = 0;

            //generate columns in the grid first, add labels and gap squares to the grid second
            for (int i = 0; i < subSet.Length; i++)
            {
                containingGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(unitSize.Width) });
                // Each label goes through the inherited PerformTransform with the outer and inner
                // options before it is placed.
                UserControl transformed = PerformTransform(subSet[i], optionsOuter, optionsInner);
                Grid.SetColumn(transformed, gridColIndex);

                containingGrid.Children.Add(transformed);
                gridColIndex += 1;

                // No gap follows the last label on a page. On a short last page the columns cover
                // less than PageSize.Width, and the rest of the row stays empty.
                if (i != (subSet.Length - 1))
                {
                    containingGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(gapWidth) });
                    // The empty Viewbox only occupies the gap column, so nothing is drawn between
                    // labels.
                    Viewbox gapBox = new Viewbox();
                    gapBox.Width = gapWidth;
                    Grid.SetColumn(gapBox, gridColIndex);

                    containingGrid.Children.Add(gapBox);
                    gridColIndex += 1;
                }
            }

            control.Content = containingGrid;
            // The grid and its host control always take the full page size, whatever the number of
            // labels on the page.
            containingGrid.Width = PageSize.Width;
            containingGrid.Height = PageSize.Height;

            control.Height = PageSize.Height;
            control.Width = PageSize.Width;
            control.VerticalAlignment = VerticalAlignment.Center;
            control.HorizontalAlignment = HorizontalAlignment.Center;
            // The base class's containerVisual is replaced on every GetPage call, so it refers
            // only to the most recently built page.
            containerVisual = control;

            // The visual is never placed in a window, so measure, arrange and layout are forced
            // here before the page can render.
            containerVisual.Measure(pageSize);
            containerVisual.Arrange(new Rect(new Point(), pageSize));
            containerVisual.UpdateLayout();

            // Bleed and content boxes both equal the whole page, so there is no bleed margin.
            Rect bleedBox = new Rect(new Point(0, 0), pageSize);
            Rect contentBox = new Rect(new Point(0, 0), pageSize);

            return new DocumentPage(containerVisual, pageSize, bleedBox, contentBox);
        }
    }
}
