/*
 * Draws a grid of daily field production: rotated column headers with one column per field, a
 * totals row, then one row per work date with the newest first. Each row starts with the date, a
 * tonnes figure and a rubbish gauge, followed by one shaded square per field. Setting Production
 * computes Totals by summing each field across all days, and resizes the header band to fit the
 * longest field name. OnRender and MeasureOverride both derive their layout from the same spacing
 * properties. OnMouseMove repeats that layout to find the picked cell under the pointer, stores it
 * and a box position in shared fields, and requests a redraw in which OnRender paints the info box
 * over the grid. Cells are matched to headers by position, so each day's PickFields must list
 * fields in the same order as the first day's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Yummy.Agronomy;
namespace ZensaRix.Agronomy
{
    public class FieldProductionDayControl : UserControl
    {
        /// <summary>
        /// Registered with AffectsRender and a change callback. The callback only runs when a
        /// different value is assigned, so adding items to the same collection instance leaves
        /// Totals and the header size unchanged.
        /// </summary>
        public static readonly DependencyProperty ProductionProperty =
        DependencyProperty.Register(nameof(Production), typeof(IEnumerable<PickedFieldsDay>), typeof(FieldProductionDayControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnProductionChanged));
        /// <summary>
        /// The field under the mouse pointer, shown in the info box on the next render. It is null
        /// when the pointer is over no picked cell.
        /// </summary>
        private PickedField fieldInfo;

        /// <summary>
        /// Top-left corner of the info box, computed by OnMouseMove together with fieldInfo and
        /// read by OnRender.
        /// </summary>
        private double infoX;
        private double infoY;

        public IEnumerable<PickedFieldsDay>? Production
        {
            get => (IEnumerable<PickedFieldsDay>)GetValue(ProductionProperty);
            set => SetValue(ProductionProperty, value);
        }
        /// <summary>
        /// These layout sizes are plain properties, so changing them does not re-measure or redraw
        /// on its own. HeaderYSpacing is also overwritten whenever Production is set with at least
        /// one field.
        /// </summary>
        public double XSpacing { get; set; } = 20;
        public double YSpacing { get; set; } = 20;
        public double HeaderYSpacing { get; set; } = 125;
        public double RowHeaderDayWidth { get; set; } = 50;
        public double RowHeaderTonnesWidth { get; set; } = 40;
        public double RowHeaderRubbishWidth { get; set; } = 30;
        /// <summary>
        /// Info box size. infoHeight applies only to fields with rubbish; other fields get a fixed
        /// 120 high box, both in OnMouseMove and in DrawFieldInfoBox.
        /// </summary>
        private double infoWidth = 200;
        private double infoHeight = 220;

        public FieldProductionDayControl()
        {
            // Hover hit-testing sets the info box state that OnRender later draws.
            base.MouseMove += OnMouseMove;
        }
        /// <summary>
        /// One synthetic day whose PickFields is the column set for the headers, the totals row,
        /// the width and hit-testing. It is null until Production is first set, and GetTotals
        /// always returns a day after that.
        /// </summary>
        public PickedFieldsDay Totals { get; private set; }
        private static void OnProductionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (FieldProductionDayControl)d;
            ctrl.Totals = GetTotals((IEnumerable<PickedFieldsDay>)e.NewValue);
            // The name with the most characters stands in for the widest one. It is measured in
            // 12pt Arial, the same font DrawFieldHeader uses.
            var longestHeader = ctrl.Totals.PickFields.OrderByDescending(f => f.Field.DisplayName.Length).FirstOrDefault()?.Field?.DisplayName;
            if (longestHeader != null)
            {
                var formattedHeader = new FormattedText(longestHeader, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black, VisualTreeHelper.GetDpi(ctrl).PixelsPerDip);
                // Field headers are rotated -90 degrees, so text width becomes the height of the
                // header band, plus a 4 unit gap. With no fields the previous value is kept.
                ctrl.HeaderYSpacing = formattedHeader.Width + 4;
            }
            // Both calls are needed: the field and day counts change the desired size, and the
            // content changes the drawing.
            ctrl.InvalidateMeasure();
            ctrl.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // With no days nothing is drawn, not even the headers.
            if (Production == null || !Production.Any())
            {
                return;
            }
            // Vertical layout is a header band of HeaderYSpacing, a 6 unit gap, a totals row of
            // YSpacing, another 6 unit gap, then the data rows. OnMouseMove and MeasureOverride
            // use the same offsets, so all three must change together.
            double y = 0;

            if (Totals != null)
            {
                DrawHeader(dc, Totals, y);
                y += HeaderYSpacing;
                y += 6;
                DrawTotals(dc, Totals, y);
                y += YSpacing;
                y += 6;
            }



            // Rows go newest date first. OnMouseMove walks them in the same order to map a y
            // position to a day.
            foreach (var production in Production.OrderByDescending(d => d.WorkDate))
            {
                DrawRowHeaderDay(dc, production, y);
                DrawRowHeaderTonnes(dc, production, y);
                // The plate is drawn before the pie and the percent text after both, so the text
                // sits on top of the gauge.
                DrawRowHeaderRubbishPlate(dc, production, y);
                DrawRowHeaderRubbishPie(dc, production, y);
                DrawRowHeaderRubbishText(dc, production, y);
                DrawDay(dc, Colors.Red, production, y);
                y += YSpacing;
            }
            // Drawn last so the box lies over the grid.
            if (fieldInfo != null)
            {
                DrawFieldInfoBox(dc, fieldInfo, infoX, infoY);
            }
        }

        private void DrawMsg(DrawingContext dc, string msg)
        {
            var header = new System.Windows.Media.FormattedText(msg, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Blue, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(header, new Point(0, 0));
        }
        private void DrawHeader(DrawingContext dc, PickedFieldsDay totals, double y)
        {
            double x = RowHeaderDayWidth;
            var header = new System.Windows.Media.FormattedText("Tonnes", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // Rotating -90 degrees about the text's own origin at the bottom of the band makes the
            // label read upward from the band's bottom edge. The 6 offset moves it into its
            // column, and Pop removes the rotation before later drawing.
            dc.PushTransform(new RotateTransform(-90, x + 6, y + HeaderYSpacing));
            dc.DrawText(header, new Point(x + 6, y + HeaderYSpacing));
            dc.Pop();
            x += RowHeaderTonnesWidth;
            header = new System.Windows.Media.FormattedText("Rubbish %", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Brown, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.PushTransform(new RotateTransform(-90, x + 6, y + HeaderYSpacing));
            dc.DrawText(header, new Point(x + 6, y + HeaderYSpacing));
            dc.Pop();
            x += RowHeaderRubbishWidth;

            // Field columns start after the three row-header columns and step by XSpacing,
            // matching DrawDay.
            foreach (var field in totals.PickFields)
            {
                DrawFieldHeader(dc, field, x, y);
                x += XSpacing;
            }
        }

        private void DrawTotals(DrawingContext dc, PickedFieldsDay day, double y)
        {
            var header = new System.Windows.Media.FormattedText("Totals", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(header, new Point(0, y + 4));

            // The totals row has no date, so the "Totals" label takes the date column and the
            // other cells reuse the day-row drawing in blue.
            DrawRowHeaderTonnes(dc, day, y);
            DrawRowHeaderRubbishPlate(dc, day, y);
            DrawRowHeaderRubbishPie(dc, day, y);
            DrawRowHeaderRubbishText(dc, day, y);
            DrawDay(dc, Colors.Blue, day, y);
        }
        private void DrawFieldHeader(DrawingContext dc, PickedField field, double x, double y)
        {
            var header = new System.Windows.Media.FormattedText(field.Field.DisplayName, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.PushTransform(new RotateTransform(-90, x, y + HeaderYSpacing));
            dc.DrawText(header, new Point(x, y + HeaderYSpacing));
            dc.Pop();
        }
        private void DrawRowHeaderDay(DrawingContext dc, PickedFieldsDay day, double y)
        {
            // Abbreviated month and day in the current culture, e.g. "Mar 7".
            var txt = day.WorkDate.ToString("MMM d");
            var rowHeader = new System.Windows.Media.FormattedText(txt, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(rowHeader, new Point(0, y + 4));
        }
        private void DrawRowHeaderTonnes(DrawingContext dc, PickedFieldsDay day, double y)
        {
            // The N2 text is split at the culture's decimal separator, so the whole part is drawn
            // bold 12pt and the separator plus decimals in smaller 10pt. For example, 1234.5 in
            // en-US gives "1,234" and ".50". If no separator is found, the whole string goes in
            // the large part and the small part is empty.
            var txt = $"{day.PickedTonnes:N2}";
            var pointPosition = txt.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
            if (pointPosition < 0)
            {
                pointPosition = txt.Length;
            }
            var txt1 = txt.Substring(0, pointPosition);
            var txt2 = txt.Substring(pointPosition);
            var tonnesLarge = new FormattedText(txt1, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            var tonnesSmall = new FormattedText(txt2, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 10, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            int rightMargin = 8;
            // Both parts are right-aligned to the tonnes column's right edge minus an 8 unit
            // margin. The small part ends at the margin and the large part ends where the small
            // part begins. The small text sits 2 units lower to roughly share the larger font's
            // baseline.
            dc.DrawText(tonnesLarge, new Point((this.RowHeaderDayWidth + this.RowHeaderTonnesWidth) - rightMargin - tonnesSmall.Width - tonnesLarge.Width, y + +4));
            dc.DrawText(tonnesSmall, new Point((this.RowHeaderDayWidth + this.RowHeaderTonnesWidth) - rightMargin - tonnesSmall.Width, y + 6));
        }
        private void DrawRowHeaderRubbishText(DrawingContext dc, PickedFieldsDay day, double y)
        {
            // The ratio is shown as a whole percentage without a sign, e.g. 0.237 gives "24",
            // centered across the rubbish column in 8pt gray.
            var txt = $"{day.RubbishRatio * 100:N0}";
            var rubbishRatio = new FormattedText(txt, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 8, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            rubbishRatio.MaxTextWidth = this.RowHeaderRubbishWidth;
            rubbishRatio.TextAlignment = TextAlignment.Center;
            dc.DrawText(rubbishRatio, new Point((this.RowHeaderDayWidth + this.RowHeaderTonnesWidth), y));
        }
        private void DrawRowHeaderRubbishPie(DrawingContext dc, PickedFieldsDay day, double y)
        {
            // The pie radius is 5/11 of XSpacing, a little under the plate's 5/10, so the brown
            // wedge stays inside the plate outline. With XSpacing 20 this is about 9.09 against
            // 10.
            var r = (XSpacing * 5.0 / 11.0);
            // The gauge center is 3 units left of the rubbish column's middle; with default widths
            // that is 50 + 40 + 15 - 3 = 102. y moves r + 4 below the row top, which puts the flat
            // edge of the half disc near the middle of a 20 high row.
            var x = (this.RowHeaderDayWidth + this.RowHeaderTonnesWidth + (this.RowHeaderRubbishWidth / 2)) - 3;
            y = y + r + 4;
            // The wedge grows clockwise on screen from the circle's left point over the top. A
            // ratio of 0.25 gives 90 degrees, ending straight above the center; 0.5 gives 180,
            // ending at the right point and filling the plate's half disc.
            var angle = day.RubbishRatio * 360.0;

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = new Point(x, y);
            pathFigure.Segments.Add(new LineSegment(new Point(x - r, y), true));

            ArcSegment arcSegment = new ArcSegment();

            // Screen y grows downward, so subtracting r times the sine moves the end point up for
            // angles under 180.
            arcSegment.Point = new Point(x - r * Math.Cos(Math.PI * angle / 180), y - r * Math.Sin(Math.PI * angle / 180));
            arcSegment.Size = new Size(r, r);
            // A sweep past 180 degrees needs the large arc flag, otherwise the arc takes the short
            // way between the same two points.
            arcSegment.IsLargeArc = day.RubbishRatio > 0.5;
            arcSegment.SweepDirection = SweepDirection.Clockwise;

            pathFigure.Segments.Add(arcSegment);
            pathFigure.Segments.Add(new LineSegment(new Point(x, y), true));
            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(pathFigure);
            dc.DrawGeometry(Brushes.Brown, new Pen(Brushes.Brown, 1), geo);
        }

        private void DrawRowHeaderRubbishPlate(DrawingContext dc, PickedFieldsDay day, double y)
        {
            // The radius is half of XSpacing, 10 by default, around the same center as the pie.
            var r = (XSpacing * 5.0 / 10.0);
            var x = (this.RowHeaderDayWidth + this.RowHeaderTonnesWidth + (this.RowHeaderRubbishWidth / 2)) - 3;
            y = y + r + 4;

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = new Point(x, y);
            pathFigure.Segments.Add(new LineSegment(new Point(x - r, y), true));

            ArcSegment arcSegment = new ArcSegment();

            // A clockwise small arc from the left point to the right point is the upper half
            // circle. This gives the white half disc that the pie fills from the left over the
            // top.
            arcSegment.Point = new Point(x + r, y);
            arcSegment.Size = new Size(r, r);
            arcSegment.IsLargeArc = false;
            arcSegment.SweepDirection = SweepDirection.Clockwise;

            pathFigure.Segments.Add(arcSegment);
            pathFigure.Segments.Add(new LineSegment(new Point(x, y), true));
            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(pathFigure);
            dc.DrawGeometry(Brushes.White, new Pen(Brushes.Black, 1), geo);
        }
        private void DrawDay(DrawingContext dc, Color color, PickedFieldsDay day, double y)
        {
            // Cells are placed by their position in day.PickFields, not by field number, so they
            // line up with the header columns only if every day uses the same order.
            double x = this.RowHeaderDayWidth + this.RowHeaderTonnesWidth + this.RowHeaderRubbishWidth;
            foreach (var field in day.PickFields)
            {
                DrawField(dc, color, field, x, y);
                x += XSpacing;
            }
        }
        private void DrawField(DrawingContext dc, Color color, PickedField field, double x, double y)
        {
            // The square is always 20 by 20, whatever XSpacing and YSpacing are. Its fill opacity
            // comes from ProductionScore and its border opacity from WasPickedIndicator.
            var rectangle = new System.Windows.Rect(x, y, 20, 20);
            dc.DrawRectangle(
                new SolidColorBrush(color) { Opacity = field.ProductionScore },
                new System.Windows.Media.Pen(new SolidColorBrush(Colors.Gray) { Opacity = field.WasPickedIndicator }, 1),
                rectangle);
        }
        /// <summary>
        /// Builds the totals day; a null or empty input gives an empty day dated today. Otherwise
        /// the first day's PickFields fixes the field list, and for each field the picked and
        /// rubbish kilograms of every matching FieldNumber across all days are summed. Fields that
        /// appear only in later days get no column. prod is enumerated again for each sum, so a
        /// lazily built sequence is re-evaluated every time.
        /// </summary>
        private static PickedFieldsDay GetTotals(IEnumerable<PickedFieldsDay>? prod)
        {
            var one = prod!=null?(prod.FirstOrDefault()):null;
            if (one == null)
            {
                return new PickedFieldsDay(DateTime.Today, new PickedField[0]);
            }
            var rtn = new List<PickedField>();
            PickedFieldsDay result;


            foreach (var pick in one.PickFields)
            {
                // For example, field 3 with 100 kg on one day and 40 kg on another totals 140 kg.
                var picked = prod.SelectMany(a => a.PickFields).Where(b => b.Field.FieldNumber == pick.Field.FieldNumber).Sum(c => c.PickedKgs);
                var rubbish = prod.SelectMany(a => a.PickFields).Where(b => b.Field.FieldNumber == pick.Field.FieldNumber).Sum(c => c.RubbishKgs);
                var rpf = new PickedField(pick.Field, picked, rubbish);
                rtn.Add(rpf);

            }

            result = new PickedFieldsDay(DateTime.Today, rtn.ToArray());
            // Only the totals day is passed in, so its production scores are set from the totals
            // alone, apart from the daily rows.
            PickedField.SetProductionScores(new[] { result });
            return result;
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            // Width is the three row-header columns plus one XSpacing per totals field. Height is
            // the header band, one YSpacing per day, and the totals row with its two 6 unit gaps.
            // With default sizes, 5 fields and 7 days give 230 by 307 after the 10 unit margin.
            double width = RowHeaderDayWidth + RowHeaderTonnesWidth + RowHeaderRubbishWidth + ((Totals?.PickFields.Count() ?? 0) * XSpacing);
            double height = HeaderYSpacing + ((Production?.Count() ?? 0) * YSpacing) + (Totals != null ? 6 + YSpacing + 6 : 0);
            width += 10;
            height += 10;
            System.Console.WriteLine($"MeasureOverride: {new Size(width, height)}");
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // No child elements are arranged, so the control takes whatever size it is given.
            return finalSize;
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {

            Point d = e.GetPosition(this);
            // Bottom edge of the totals row. A pointer between HeaderYSpacing and this value is in
            // the totals row; one below it is among the day rows.
            double headerY = HeaderYSpacing + 6 + YSpacing;
            double dataY = 0;
            var previousFieldInfo = fieldInfo;
            // The selection is cleared on every move and then rebuilt. previousFieldInfo lets the
            // handler redraw only when the hovered field changes.
            fieldInfo = null;
            infoX = 0;
            infoY = 0;
            if (Production == null || Totals == null)
            {
                // Without data, a redraw is needed only to remove a box that was showing.
                if (previousFieldInfo != null)
                {
                    this.InvalidateVisual();
                }
                return;
            }

            // The pointer is over the header band, so the handler redraws unconditionally to
            // remove any previous box.
            if (d.Y < HeaderYSpacing)
            {
                this.InvalidateVisual();
                return;
            }
            else if (d.Y < headerY)
            {
                // The pointer is over the "Totals" label, which has no info box.
                if (d.X < RowHeaderDayWidth)
                {
                    this.InvalidateVisual();
                    return;
                }
                double x = RowHeaderDayWidth + RowHeaderTonnesWidth + RowHeaderRubbishWidth;
                foreach (var f in Totals.PickFields)
                {
                    // The hit rectangle reaches from the top of the control to the bottom of the
                    // totals row. Only its totals part can match, since the header band was
                    // handled above.
                    var r = new Rect(x, 0, XSpacing, headerY);
                    if (r.Contains(d))
                    {
                        // An unpicked field shows no box; breaking out leaves fieldInfo null.
                        if (!f.WasPicked)
                        {
                            break;
                        }
                        fieldInfo = f;
                        // The box goes 10 units right of the column when the pointer is left of x
                        // 500. Otherwise it goes 210 units left of the column start: the 200 unit
                        // box width plus the same 10 unit gap.
                        if (d.X < 500)
                        {
                            infoX = x + XSpacing + 10;
                        }
                        else
                        {
                            infoX = x - 210;
                        }
                        // The box top is level with the middle of the totals row.
                        infoY = headerY - YSpacing / 2;
                        break;
                    }
                    x += XSpacing;
                }
                if (!object.ReferenceEquals(previousFieldInfo, fieldInfo))
                {
                    this.InvalidateVisual();
                }
                return;
            }
            // The first data row starts 6 units below the totals row, matching the second gap in
            // OnRender.
            dataY = headerY + 6;
            foreach (var p in this.Production.OrderByDescending(d => d.WorkDate))
            {
                double x = RowHeaderDayWidth + RowHeaderTonnesWidth + RowHeaderRubbishWidth;
                foreach (var f in p.PickFields)
                {
                    var r = new Rect(x, dataY, XSpacing, YSpacing);
                    if (r.Contains(d))
                    {
                        if (!f.WasPicked)
                        {
                            break;
                        }
                        fieldInfo = f;
                        // This must match the height DrawFieldInfoBox picks, so that a box flipped
                        // upward ends exactly at the row's middle.
                        double infoBoxHeight = (f.RubbishKgs > 0) ? infoHeight : 120;
                        if (d.X < 500)
                        {
                            infoX = x + XSpacing + 10;
                        }
                        else
                        {
                            infoX = x - 210;
                        }
                        // Below y 500 the box is drawn above the row. For example, a 120 high box
                        // with the row middle at 610 has its top at 490.
                        if (d.Y < 500)
                        {
                            infoY = dataY + YSpacing / 2;
                        }
                        else
                        {
                            infoY = dataY + YSpacing / 2 - infoBoxHeight;
                        }
                        break;
                    }
                    x += XSpacing;
                }
                // Only one cell can be under the pointer, so the search stops once one is found.
                if (fieldInfo != null)
                {
                    break;
                }
                dataY += YSpacing;
                // Rows below the pointer cannot contain it, so the loop stops after passing its y.
                if (dataY > d.Y)
                {
                    break;
                }
            }
            if (!object.ReferenceEquals(previousFieldInfo, fieldInfo))
            {
                this.InvalidateVisual();
            }
        }
        private void DrawFieldInfoBox(DrawingContext dc, PickedField field, double x, double y)
        {
            double cornerRadiusX = 10, cornerRadiusY = 10;
            // This local shadows the field of the same name. Fields with rubbish get the full
            // breakdown in the 220 high box; others get a short 120 high box.
            double infoHeight = (field.RubbishKgs > 0) ? this.infoHeight : 120;
            var rectangle = new System.Windows.Rect(x, y, infoWidth, infoHeight);
            dc.DrawRoundedRectangle(
                new SolidColorBrush(Colors.Black) { Opacity = 0.9 },
                new System.Windows.Media.Pen(new SolidColorBrush(Colors.Pink) { Opacity = 0.8 }, 2),
                rectangle, cornerRadiusX, cornerRadiusY);
            // 10 units of padding inside the box. Each following line moves y down by its own
            // height plus 4.
            x += 10;
            y += 10;
            FormattedText txt;
            var formattedHeader = new FormattedText(field.Field.DisplayName, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                    new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                                    16, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(formattedHeader, new Point(x, y));
            y += formattedHeader.Height + 4;

            txt = new FormattedText(field.Field.CultivarName, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                    new Typeface(new FontFamily("Arial"), FontStyles.Italic, FontWeights.Normal, FontStretches.Normal),
                                    14, Brushes.Yellow, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(txt, new Point(x, y));
            y += txt.Height + 4;

            if (field.RubbishKgs > 0)
            {
                txt = new FormattedText($"total kgs {field.PickedKgs:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 14, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // Centering within infoWidth - 20 keeps the text inside the 10 unit padding on
                // both sides.
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;

                txt = new FormattedText($"good kgs {field.GoodKgs:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 20, Brushes.LightGreen, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;

                txt = new FormattedText($"rubbish kgs {field.RubbishKgs:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 14, Brushes.SandyBrown, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;

                txt = new FormattedText($"grams per plant {field.GramsPerPlant:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 14, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;

                txt = new FormattedText($"good gpp {field.GramsPerPlantGood:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 20, Brushes.LightGreen, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;

                txt = new FormattedText($"rubbish gpp {field.GramsPerPlantRubbish:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 14, Brushes.SandyBrown, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;

                // The p0 format multiplies by 100 and adds the culture's percent sign, so 0.237
                // shows as 24 percent.
                txt = new FormattedText($"rubbish ratio {field.RubbishRatio:p0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 20, Brushes.SandyBrown, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;
            }
            else
            {
                // Without rubbish, only two figures are shown, both in the large green style.
                txt = new FormattedText($"picked kgs {field.PickedKgs:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 20, Brushes.LightGreen, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;

                txt = new FormattedText($"grams per plant {field.GramsPerPlant:N0}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface("Arial"), 20, Brushes.LightGreen, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                txt.MaxTextWidth = this.infoWidth - 20;
                txt.TextAlignment = TextAlignment.Center;
                dc.DrawText(txt, new System.Windows.Point(x, y));
                y += txt.Height + 4;
            }
        }
    }
}
