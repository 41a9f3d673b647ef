using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZensaRix.Performance.Pick;

/// <summary>Closed time span a lane was busy.</summary>
public record TimeSegment(DateTime Start, DateTime End);

/// <summary>One block's lane: its name, cultivar, colour, and busy segments.</summary>
public record BlockTimelineLane(string BlockName, string CultivarName, Color Color, IReadOnlyList<TimeSegment> Segments);

/// <summary>
/// Timeline with one lane per block, coloured segments for busy spans on a shared time axis.
/// <para>The whole timeline is recorded into a single <see cref="DrawingGroup"/>, wrapped in a
/// <see cref="DrawingImage"/> and shown in an <see cref="Image"/>, rather than building individual WPF shapes.</para>
/// </summary>
public class BlockTimelineDrawing : UserControl
{
	/// <summary>
	/// Any new Lanes value rebuilds the whole image.
	/// </summary>
	public static readonly DependencyProperty LanesProperty =
		DependencyProperty.Register(nameof(Lanes), typeof(IReadOnlyList<BlockTimelineLane>),
			typeof(BlockTimelineDrawing), new FrameworkPropertyMetadata(null, OnLanesChanged));

	private const int xMax = 900;   // drawing canvas width in DIPs; the image stretches to the control's width
	private const int gutter = 80;  // left margin for block names inside the drawing
	private const int laneHeight = 26;
	private const int axisHeight = 14;

	private readonly Image image;
	private readonly Pen markPen = new(Brushes.Black, 1);
	private readonly Brush textBrush = Brushes.Black;
	private readonly Brush backBrush = new SolidColorBrush(Color.FromArgb(255, 245, 245, 245));
	private readonly Pen borderPen = new(new SolidColorBrush(Color.FromArgb(255, 225, 225, 225)), 1);
	private readonly System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
	private readonly Typeface typeFace = new(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

	public BlockTimelineDrawing()
	{
		// Frozen pens and brushes are immutable and can be shared by the frozen drawing.
		markPen.Freeze(); backBrush.Freeze(); borderPen.Freeze();

		// The 900-wide canvas is scaled to the control's size, so text is scaled along with the
		// shapes.
		image = new Image { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Stretch = Stretch.Fill };
		Content = image;
		HorizontalContentAlignment = HorizontalAlignment.Stretch;
	}

	public IReadOnlyList<BlockTimelineLane> Lanes
	{
		get => (IReadOnlyList<BlockTimelineLane>)GetValue(LanesProperty);
		set => SetValue(LanesProperty, value);
	}

	private static void OnLanesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((BlockTimelineDrawing)d).Redraw();

	private void Redraw()
	{
		var lanes = Lanes;
		// With nothing to draw the control collapses to zero height.
		if (lanes == null || lanes.Count == 0 || lanes.All(l => l.Segments.Count == 0))
		{
			image.Source = null;
			Height = 0;
			return;
		}
		// E.g. 3 lanes give 14 + 3 × 26 + 4 = 96 DIPs.
		var height = axisHeight + lanes.Count * laneHeight + 4;
		var drawing = new DrawingImage(draw(lanes, height));
		image.Source = drawing;
		Height = height;
	}

	/// <summary>Builds the whole timeline (gridlines, axis labels, block names, busy spans) as vector drawing commands.</summary>
	private DrawingGroup draw(IReadOnlyList<BlockTimelineLane> lanes, int height)
	{
		var all = lanes.SelectMany(l => l.Segments).ToList();
		var windowStart = floorHour(all.Min(s => s.Start));
		var windowEnd = ceilHour(all.Max(s => s.End)); // whole hours, so a two-digit hour label can never overlap the next one
		if (windowEnd <= windowStart) windowEnd = windowStart.AddHours(1);   // zero/negative span would divide by zero
		double windowTicks = (windowEnd - windowStart).Ticks;
		// Maps a time into the span between the gutter and 4 DIPs short of the right edge. E.g. in
		// a 06:00–10:00 window, 08:00 maps to 80 + 816 × 0.5 = 488.
		Func<DateTime, double> x = t => gutter + (t - windowStart).Ticks * (xMax - gutter - 4L) / windowTicks;

		var group = new DrawingGroup();
		using (var ctx = group.Open())
		{
			ctx.DrawRectangle(backBrush, borderPen, new Rect(0, 0, xMax, height));   // canvas border

			// Gridlines + x-axis labels on whole hours
			// — every 2 hours only when the span is long, so labels can't crowd
			var labelStep = (int)(windowEnd - windowStart).TotalHours > 12 ? 2 : 1;
			// Inclusive, so the closing hour also gets a gridline and label.
			for (var t = windowStart; t <= windowEnd; t = t.AddHours(labelStep))
			{
				var gx = x(t);
				ctx.PushOpacity(0.25);
				ctx.DrawLine(markPen, new Point(gx, 10), new Point(gx, height));
				ctx.Pop();
				// Shifted left so the label sits roughly centred on its gridline.
				ctx.DrawText(new FormattedText(hourLabel(t), culture, FlowDirection.LeftToRight, typeFace, 8, textBrush, 1.0), new Point(gx - 6, 0));
			}

			for (var l = 0; l < lanes.Count; l++)
			{
				var lane = lanes[l];
				var laneY = axisHeight + l * laneHeight;
				ctx.DrawText(new FormattedText(lane.BlockName ?? "?", culture, FlowDirection.LeftToRight, typeFace, 9, textBrush, 1.0)
				{
					MaxTextWidth = gutter - 6,
					MaxLineCount = 1
				}, new Point(3, laneY + 7));

				var segmentBrush = new SolidColorBrush(lane.Color);
				segmentBrush.Freeze();   // segments of the same lane share one brush instance
				foreach (var s in lane.Segments)
				{
					var sx = x(s.Start);
					var w = Math.Max(x(s.End) - sx, 2);                              // keep instant-start blocks visible
					ctx.DrawRoundedRectangle(segmentBrush, null, new Rect(sx, laneY + 5, w, laneHeight - 10), 2, 2);
				}
			}
		}
		// Frozen so the finished drawing cannot change and skips change tracking.
		group.Freeze();
		return group;
	}

	private static DateTime floorHour(DateTime t) => new(t.Year, t.Month, t.Day, t.Hour, 0, 0);

	/// <summary>
	/// Only minutes and seconds are checked, so a time like 09:00:00.5 is kept as 09:00 rather than
	/// rounded up.
	/// </summary>
	private static DateTime ceilHour(DateTime t) => t.Minute == 0 && t.Second == 0 ? t : floorHour(t).AddHours(1);

	/// <summary>"7am" / "12pm" — not DateTime format strings, which are culture-specific.</summary>
	private static string hourLabel(DateTime t) =>
		t.Hour == 0 ? "12am" :
		t.Hour < 12 ? $"{t.Hour}am" :
		t.Hour == 12 ? "12pm" : $"{t.Hour - 12}pm";
}
