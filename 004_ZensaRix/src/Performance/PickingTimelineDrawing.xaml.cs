/*
 * Draws a one-day picking timeline as a 900 by 30 image. The image is a grey strip with hour
 * labels from 6am to 6pm, plus a vertical tick in every column that holds at least one weigh-in
 * (black), clock-on (green) or clock-off (red). Both dependency properties share one change
 * callback that calls Redraw. Redraw shows the cached background alone when either property is
 * null or there are no weigh-ins. Otherwise it layers a newly built tick drawing over that
 * background. The day shown is the calendar date of the first weigh-in, and times map linearly
 * onto the width.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace ZensaRix.Performance
{
    public class PickingTimelineDrawing : UserControl
    {
        /// <summary>
        /// Drawing size in device-independent units: every time is scaled into columns 0 to xMax-1,
        /// and ticks run from y=8 to yMax-4. With 900 columns, each column covers 1440 / 900 = 1.6
        /// minutes of the day.
        /// </summary>
        int xMax = 900;
        int yMax = 30;

        Image image;

        public static readonly DependencyProperty WeighInsProperty =
            DependencyProperty.Register("WeighIns",
                typeof(IEnumerable<Yummy.Picking.PickingWeighInStats>),
                typeof(PickingTimelineDrawing), new FrameworkPropertyMetadata(null, OnWeighInsChanged));

        Pen markPen = new Pen(Brushes.Black, 1.0);
        Brush textBrush = Brushes.Black;

        Brush backBrush = new SolidColorBrush(Color.FromArgb(255, 245, 245, 245));
        Pen borderPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 225, 225, 225)), 1.0);

        Pen pickPen = new Pen(Brushes.Black, 1.0);

        Pen clockonPen = new Pen(Brushes.Green, 1.0d);
        Pen clockoffPen = new Pen(Brushes.Red, 1.0d);

        /// <summary>
        /// The background, gridlines and hour labels are built once in the constructor. They form
        /// the bottom layer of every redraw and, wrapped in emptyDrawingImage, the whole image when
        /// there is nothing to plot.
        /// </summary>
        DrawingGroup emptyDrawingGroup;
        DrawingImage emptyDrawingImage;

        /// <summary>
        /// Registered with the same OnWeighInsChanged callback as WeighInsProperty, so setting
        /// either property rebuilds the whole timeline.
        /// </summary>
        public static readonly DependencyProperty PickerTimesProperty =
            DependencyProperty.Register("PickerTimes",
                typeof(IEnumerable<Yummy.Picking.PickerTime>),
                typeof(PickingTimelineDrawing), new FrameworkPropertyMetadata(null, OnWeighInsChanged));

        public IEnumerable<Yummy.Picking.PickingWeighInStats> WeighIns
        {
            get
            {
                return (IEnumerable<Yummy.Picking.PickingWeighInStats>)GetValue(WeighInsProperty);
            }
            set
            {
                SetValue(WeighInsProperty, value);
            }
        }

        public IEnumerable<Yummy.Picking.PickerTime> PickerTimes
        {
            get
            {
                return (IEnumerable<Yummy.Picking.PickerTime>)GetValue(PickerTimesProperty);
            }
            set
            {
                SetValue(PickerTimesProperty, value);
            }
        }

        /// <summary>
        /// The pens and brushes are frozen before any drawing uses them, and the background is
        /// drawn once here and reused afterwards.
        /// </summary>
        public PickingTimelineDrawing()
        {

            markPen.Freeze();

            textBrush.Freeze();
            backBrush.Freeze();
            pickPen.Freeze();
            clockonPen.Freeze();
            clockoffPen.Freeze();

            emptyDrawingGroup = drawEmpty();

            image = new Image();
            emptyDrawingImage = new DrawingImage(emptyDrawingGroup);

            image.HorizontalAlignment = HorizontalAlignment.Left;
            image.VerticalAlignment = VerticalAlignment.Top;
            // Stretch.None keeps the image at its drawn size, so one drawing unit is one
            // device-independent pixel and the tick columns stay aligned with the hour labels.
            image.Stretch = System.Windows.Media.Stretch.None;

            this.Content = image;
            this.HorizontalContentAlignment = HorizontalAlignment.Left;

            // Both properties are still null at this point, so drawSomething returns an empty
            // group and only the background is visible.
            DrawingGroup drawGrp = new DrawingGroup();
            drawGrp.Children.Add(drawSomething());
            drawGrp.Children.Add(emptyDrawingGroup);

            DrawingImage drawingImage = new DrawingImage(drawGrp);

            image.Source = drawingImage;
        }

        /// <summary>
        /// Shared by both properties; d is an instance of this control because both properties are
        /// registered with it as owner.
        /// </summary>
        static void OnWeighInsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pickingTimelineDrawing = d as PickingTimelineDrawing;
            pickingTimelineDrawing.Redraw();
        }

        void Redraw()
        {
            // Count() enumerates WeighIns, and drawSomething enumerates it again. Clearing either
            // property, or supplying no weigh-ins, falls back to the background-only image.
            if (WeighIns == null || PickerTimes == null || this.WeighIns.Count() == 0)
            {
                image.Source = emptyDrawingImage;
            }
            else
            {
                DrawingGroup drawGrp = new DrawingGroup();
                drawGrp.Children.Add(emptyDrawingGroup);
                // The tick layer is added after the background, so ticks are drawn on top of the
                // grey strip and gridlines.
                drawGrp.Children.Add(drawSomething());

                DrawingImage drawingImage = new DrawingImage(drawGrp);
                // Freezing makes the composed drawing read-only. The shared background inside it
                // is never changed after construction, so later redraws can keep reusing it.
                drawGrp.Freeze();

                image.Source = drawingImage;
            }
        }

        /// <summary>
        /// Builds the tick layer. A time maps to column (ticks since midnight * xMax / ticks per
        /// day), truncated by integer division: 13:30 gives 13.5 / 24 * 900 = 506.25, so column
        /// 506. Times on other days fall outside 0 to xMax-1 and are skipped by the column loop.
        /// Times less than one column before midnight truncate toward zero and land in column 0.
        /// </summary>
        DrawingGroup drawSomething()
        {
            DrawingGroup drawGrp = new DrawingGroup();
            // Repeats Redraw's checks because the constructor calls this method directly while
            // both properties are null.
            if (WeighIns == null || this.WeighIns.Count() == 0 || PickerTimes == null)
            {
                return drawGrp;
            }

            DateTime[] clockons = PickerTimes.Select(a => a.StartedAt).ToArray();
            DateTime[] clockoffs = PickerTimes.Select(a => a.FinishedAt).ToArray();

            DateTime[] weighDatetimes = WeighIns.Select(a => a.WeighedAt).ToArray();
            // The window is midnight to midnight of the first weigh-in in sequence order, so the
            // order of WeighIns decides which day is drawn.
            DateTime start = weighDatetimes.First().Date;
            DateTime end = start.AddDays(1.0d);

            long starttick = start.Ticks;
            // Ticks in one day is 864,000,000,000. Multiplying ticks within the day by 900 stays
            // well inside the range of long.
            long tickspan = end.Ticks - starttick;

            int[] picks = weighDatetimes.Select(a =>
            {
                return (int)((a.Ticks - starttick) * xMax / tickspan);
            }).ToArray();

            int[] clockonpos = clockons.Select(a =>
            {
                return (int)((a.Ticks - starttick) * xMax / tickspan);
            }).ToArray();

            int[] clockoffpos = clockoffs.Select(a =>
            {
                return (int)((a.Ticks - starttick) * xMax / tickspan);
            }).ToArray();

            using (DrawingContext drawingContext = drawGrp.Open())
            {
                try
                {
                    int pixel = 0;

                    // Each column rescans all three position arrays and counts the entries equal
                    // to it, so the work grows with xMax times the number of events.
                    while (pixel < xMax)
                    {
                        int count = picks.Where(t => t == pixel).Count();
                        int clockOnCount = clockonpos.Where(t => t == pixel).Count();
                        int clockOffCount = clockoffpos.Where(t => t == pixel).Count();

                        if (count > 0)
                        {
                            // Opacity grows with the number of weigh-ins in one column: 1 gives (1
                            // + 3) / 10 = 0.4, and 7 or more give full opacity.
                            count = count + 3;
                            if (count > 10) count = 10;

                            drawingContext.PushOpacity(((double)count / 10.0));
                            drawingContext.DrawLine(pickPen, new Point(pixel, 8), new Point(pixel, yMax - 4));
                            drawingContext.Pop();
                        }

                        // Clock events are drawn after the weigh-in tick of the same column, so
                        // they sit on top of it.
                        if (clockOnCount > 0)
                        {
                            // Clock events start more opaque than picks: one gives (1 + 6) / 10 =
                            // 0.7, and four or more give 1.0.
                            clockOnCount = clockOnCount + 6;
                            if (clockOnCount > 10) clockOnCount = 10;

                            drawingContext.PushOpacity(((double)clockOnCount / 10.0));
                            drawingContext.DrawLine(clockonPen, new Point(pixel, 8), new Point(pixel, yMax - 4));
                            drawingContext.Pop();
                        }

                        if (clockOffCount > 0)
                        {
                            clockOffCount = clockOffCount + 6;
                            if (clockOffCount > 10) clockOffCount = 10;

                            drawingContext.PushOpacity(((double)clockOffCount / 10.0));
                            drawingContext.DrawLine(clockoffPen, new Point(pixel, 8), new Point(pixel, yMax - 4));
                            drawingContext.Pop();
                        }

                        pixel = pixel + 1;
                    }
                }
                catch (Exception)
                {

                }
            }

            drawGrp.Freeze();

            return drawGrp;
        }

        /// <summary>
        /// The x position for hour h is xMax * h / 24: 6am at 225, noon at 450 and 6pm at 675.
        /// Faint gridlines mark those three hours from y=8 down to the bottom edge. Each 8-point
        /// label starts 8 units left of its hour at the top edge.
        /// </summary>
        DrawingGroup drawEmpty()
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            DrawingGroup drawGrp = new DrawingGroup();
            using (DrawingContext drawingContext = drawGrp.Open())
            {
                drawingContext.DrawRectangle(backBrush, borderPen, new Rect(0, 0, xMax, yMax));

                drawingContext.PushOpacity(0.25d);
                drawingContext.DrawLine(markPen, new Point(xMax * 6 / 24, 8), new Point(xMax * 6 / 24, yMax));
                drawingContext.DrawLine(markPen, new Point(xMax * 12 / 24, 8), new Point(xMax * 12 / 24, yMax));
                drawingContext.DrawLine(markPen, new Point(xMax * 18 / 24, 8), new Point(xMax * 18 / 24, yMax));
                drawingContext.Pop();

                drawingContext.DrawText(new FormattedText("6am", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 6 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("7", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 7 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("8", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 8 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("9", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 9 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("10", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 10 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("11", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 11 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("12pm", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 12 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("1", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 13 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("2", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 14 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("3", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 15 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("4", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 16 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("5", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 17 / 24 - 8, 0));
                drawingContext.DrawText(new FormattedText("6pm", ci, FlowDirection.LeftToRight, typeface, 8, textBrush, 1.0d), new Point(xMax * 18 / 24 - 8, 0));
            }

            return drawGrp;
        }
    }
}
