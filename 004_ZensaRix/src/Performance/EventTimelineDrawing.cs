/*
 * Draws one day of recorded events as a 900×30 pixel strip. The strip is a light grey background
 * with hour labels from 6am to 6pm, overlaid with vertical lines in each pixel column that holds a
 * pick event (black), a shift start (green) or a shift end (red). Changing either dependency
 * property calls Redraw, which rebuilds the overlay and stacks it on the background built once in
 * the constructor. If either collection is null or there are no events, only the background is
 * shown. All times are placed relative to midnight of the first event's date.
 */
using Yummy.Performance;
using Yummy.Work;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZensaRix.Performance;

/// <summary>
/// 実績 00:00-24:00 のイベント可視化
/// 00:00-24:00 の帯を 900px に横長リサイズしピクセルごとにプロット
/// 見映え重視。内容は実験段階で随時改訂
/// </summary>
public class EventTimelineDrawing: UserControl
{
    /// <summary>
    /// The image is the control's only content; each redraw just swaps its Source.
    /// </summary>
    Image image;
    /// <summary>
    /// The background drawing is built once by drawEmpty and reused under every overlay;
    /// emptyDrawingImage shows it alone.
    /// </summary>
    DrawingGroup? emptyDrawingGroup = null;
    private DrawingImage? emptyDrawingImage = null;

    public IEnumerable<IPerfEvent> PerfEvents
    {
        get{ return (IEnumerable<IPerfEvent>)GetValue(PerfEventsProperty); }
        set{ SetValue(PerfEventsProperty, value); }
    }
    public static readonly DependencyProperty PerfEventsProperty =
        DependencyProperty.Register(
            "PerfEvents",
            typeof(IEnumerable<IPerfEvent>),
            typeof(EventTimelineDrawing),
            new FrameworkPropertyMetadata(null, OnEventsChanged));


    public IEnumerable<WorkerTime> WorkerTimes
    {
        get { return (IEnumerable<WorkerTime>)GetValue(WorkerTimesProperty); }
        set { SetValue(WorkerTimesProperty, value); }
    }
    public static readonly DependencyProperty WorkerTimesProperty =
        DependencyProperty.Register(
            "WorkerTimes",
            typeof(IEnumerable<WorkerTime>),
            typeof(EventTimelineDrawing),
            new FrameworkPropertyMetadata(null, OnEventsChanged));


    /// <summary>
    /// Strip size in pixels. xMax is both the image width and the number of time buckets in a day,
    /// so each pixel column covers 86,400 / 900 = 96 seconds.
    /// </summary>
    int xMax = 900;
    int yMax = 30;
    Pen markPen = new Pen(Brushes.Black, 1);
    Brush textBrush = Brushes.Black;
    Brush backBrush = new SolidColorBrush(Color.FromArgb(255, 245, 245, 245));
    Pen borderPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 225, 225, 225)), 1);
    Pen pickPen = new Pen(Brushes.Black, 1);
    Pen clockonPen = new Pen(Brushes.Green, 1);
    Pen clockoffPen = new Pen(Brushes.Red, 1);

    public EventTimelineDrawing()
    {
        // Freezing makes these brushes and pens read-only, so WPF can share them across drawings
        // without tracking changes.
        markPen.Freeze();
        textBrush.Freeze();
        backBrush.Freeze();
        pickPen.Freeze();
        clockonPen.Freeze();
        clockoffPen.Freeze();
        this.emptyDrawingGroup = drawEmpty();
        image = new Image();
        this.emptyDrawingImage = new DrawingImage(emptyDrawingGroup);
        image.HorizontalAlignment = HorizontalAlignment.Left;
        image.VerticalAlignment = VerticalAlignment.Top;
        // Stretch.None with top-left alignment keeps the drawing at its own 900×30 size, so pixel
        // columns match the time buckets.
        image.Stretch = Stretch.None;
        this.Content = image;
        this.HorizontalContentAlignment = HorizontalAlignment.Left;
        DrawingGroup drawingGroup = new DrawingGroup();
        // Both properties are still null here, so drawSomething returns an empty group and only
        // the background is visible.
        drawingGroup.Children.Add(drawSomething());
        drawingGroup.Children.Add(emptyDrawingGroup);
        DrawingImage drawingImage = new DrawingImage(drawingGroup);
        image.Source = drawingImage;
    }

    /// <summary>
    /// Both dependency properties share this callback, so setting either one redraws with whatever
    /// the other currently holds.
    /// </summary>
    static void OnEventsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((EventTimelineDrawing)d).Redraw();
    }

    void Redraw()
    {
        // Count() enumerates the event sequence once here just to check that it is not empty.
        if(PerfEvents != null && WorkerTimes != null && PerfEvents.Count() > 0)
        {
            DrawingGroup drawingGroup = new DrawingGroup();
            // The background is added first so the event lines are painted over it.
            drawingGroup.Children.Add(emptyDrawingGroup);
            drawingGroup.Children.Add(drawSomething());
            DrawingImage drawingImage = new DrawingImage(drawingGroup);
            drawingGroup.Freeze();
            image.Source = drawingImage;
        }
        else
        {
            image.Source = emptyDrawingImage;
        }
        return;
    }

    DrawingGroup drawSomething()
    {
        var drawingGroup = new DrawingGroup();
        if(PerfEvents == null || PerfEvents.Count() == 0 || WorkerTimes == null)
        {
            return drawingGroup;
        }

        DateTime[] workers_ins = WorkerTimes.Select(a => a.StartedAt).ToArray();
        DateTime[] workers_outs = WorkerTimes.Select(a => a.FinishedAt).ToArray();
        DateTime[] events = PerfEvents.Select(a => a.RecordedAt).ToArray();
        // The day is the calendar date of the first event in sequence order. Events or shift times
        // on other days map outside columns 0–899 and are never drawn.
        DateTime date = events.First().Date;
        DateTime next_date = date.AddDays(1);
        long starttick = date.Ticks;
        long tickspan = next_date.Ticks - starttick;
        // Each time becomes a column as (ticks since midnight) × 900 / ticks per day, truncated.
        // For example, 12:00 gives 432,000,000,000 × 900 / 864,000,000,000 = 450, and 06:01:30
        // gives 225, because 90 seconds is less than one 96-second bucket.
        int[] pickwork = events.Select(a => (int)((a.Ticks - starttick)*xMax/tickspan)).ToArray();
        int[] clockon = workers_ins.Select(a => (int)((a.Ticks - starttick) * xMax / tickspan)).ToArray();
        int[] clockoff = workers_outs.Select(a => (int)((a.Ticks - starttick) * xMax / tickspan)).ToArray();

        using (DrawingContext dc = drawingGroup.Open())
        {
            try
            {
                int pixel = 0;
                int w_count, w_in_count, w_out_count;
                // For each of the 900 columns, all three arrays are rescanned to count the times
                // that fell into it. The kinds are drawn black, then green, then red, so red lies
                // on top where they share a column.
                while (pixel < xMax)
                {
                    w_count = pickwork.Where(t => t == pixel).Count();
                    w_in_count = clockon.Where(t => t == pixel).Count();
                    w_out_count = clockoff.Where(t => t == pixel).Count();
                    if (w_count > 0)
                    {
                        // Opacity grows with the count: one pick gives (1 + 3) / 10 = 0.4, and
                        // seven or more reach the cap of 1.0.
                        w_count = w_count + 3;
                        if (w_count > 10) w_count = 10; // 描画
                        dc.PushOpacity(w_count / 10.00);
                        // Lines run from y 8 to yMax − 4 = 26, leaving the top band free for the
                        // hour labels.
                        dc.DrawLine(pickPen, new Point(pixel, 8), new Point(pixel, yMax - 4));
                        dc.Pop();
                    }
                    if (w_in_count > 0)
                    {
                        // Shift starts and ends begin darker: one gives (1 + 6) / 10 = 0.7, and
                        // four or more give 1.0.
                        w_in_count = w_in_count + 6;
                        if (w_in_count > 10) w_in_count = 10; // 描画
                        dc.PushOpacity(w_in_count / 10.00);
                        dc.DrawLine(clockonPen, new Point(pixel, 8), new Point(pixel, yMax - 4));
                        dc.Pop();
                    }
                    if (w_out_count > 0)
                    {
                        w_out_count = w_out_count + 6;
                        if (w_out_count > 10) w_out_count = 10; // 描画
                        dc.PushOpacity(w_out_count / 10.00);
                        dc.DrawLine(clockoffPen, new Point(pixel, 8), new Point(pixel, yMax - 4));
                        dc.Pop();
                    }
                    ++pixel;
                }
            }
            catch(Exception ex) { }
        }
        drawingGroup.Freeze();
        return drawingGroup;
    }

    DrawingGroup drawEmpty()
    {
        CultureInfo currentCulture = CultureInfo.CurrentCulture;
        Typeface timeTypeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        DrawingGroup drawingGroup = new DrawingGroup();
        // Obtain a DrawingContext from the DrawingGroup.
        using (DrawingContext dc = drawingGroup.Open())
        {
            dc.DrawRectangle(backBrush, borderPen, new Rect(0, 0, xMax, yMax));
            dc.PushOpacity(0.25);
            // Guide lines at x 225, 450 and 675 mark 6am, noon and 6pm at quarter opacity.
            dc.DrawLine(markPen, new Point(xMax * 6 / 24, 8), new Point(xMax * 6 / 24, yMax)); // 6am
            dc.DrawLine(markPen, new Point(xMax / 2, 8), new Point(xMax / 2, yMax)); // 12pm
            dc.DrawLine(markPen, new Point(xMax * 3 / 4, 8), new Point(xMax * 3 / 4, yMax)); // 6pm
            dc.Pop();
            // Labels sit 8 pixels left of each hour's x, using integer division: "7" is at 7 × 900
            // / 24 − 8 = 254. Only 6am, 12pm and 6pm carry a suffix.
            dc.DrawText(new FormattedText("6am", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(xMax / 4 - 8, 0));
            dc.DrawText(new FormattedText("7", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(7 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("8", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(8 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("9", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(9 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("10", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(10 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("11", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(11 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("12pm", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(xMax / 2 - 8, 0));
            dc.DrawText(new FormattedText("1", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(13 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("2", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(14 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("3", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(15 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("4", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(16 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("5", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(17 * xMax / 24 - 8, 0));
            dc.DrawText(new FormattedText("6pm", currentCulture, FlowDirection.LeftToRight, timeTypeface, 8, textBrush, 1), new Point(xMax * 3 / 4 - 8, 0));
        }
        return drawingGroup;
    }
}
