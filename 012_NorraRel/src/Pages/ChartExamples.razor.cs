/*
 * Renders a static reference page of chart examples, with hard-coded sample data and no queries.
 * BuildRenderTree writes the markup by hand: a page title, a hero with two aside cards, then three
 * sections. Each helper method wraps one component in a render-tree region so it can reuse fixed
 * inner sequence numbers. The Chart.js examples are AgrChartModel values built by getter
 * properties. The Plotly examples are figures made of three JSON strings (data, layout, config),
 * produced by ToJson with one shared set of serializer options.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Components.Charts;
using NorraRel.Dashboard.Components;
using System.Text.Json;

namespace NorraRel.Pages;

/// <summary>
/// The Route attribute makes this class a routable page even though it only overrides
/// BuildRenderTree.
/// </summary>
[Route("/examples/charts")]
public class ChartExamples : ComponentBase
{
    /// <summary>
    /// Web defaults apply camelCase to property names. Every anonymous-object property below
    /// already starts lowercase, so the JSON keys come out exactly as written, including snake-case
    /// names such as paper_bgcolor.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Sequence numbers are literal constants, 0 to 26, unique within this method, so the renderer
    /// can match frames between renders. Keep them fixed and increasing in source order when
    /// inserting markup; never compute them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The fragment gets its own builder, so its sequence starts again at 0 without clashing
        // with the outer 0.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Chart Examples")));
        builder.CloseComponent();

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "chart-examples-page");

        builder.OpenComponent<PageHero>(4);
        builder.AddComponentParameter(5, "Kicker", "Examples");
        builder.AddComponentParameter(6, "Title", "Chart Examples");
        builder.AddComponentParameter(7, "Subtitle", "A NorraRel reference page for shared Chart.js and Plotly chart wrappers.");
        // Aside is a RenderFragment parameter. The 0 and 1 passed to AddAsideCard become region
        // sequences inside this fragment's own numbering.
        builder.AddAttribute(8, "Aside", (RenderFragment)(aside =>
        {
            AddAsideCard(aside, 0, "Chart Engines", "Chart.js + Plotly", "Operational charts plus exploratory analytics.");
            AddAsideCard(aside, 1, "Data", "Static", "Example-only data, no host query required.");
        }));
        builder.CloseComponent();

        builder.OpenElement(9, "section");
        builder.AddAttribute(10, "class", "chart-example-section");
        // The header occupies only slot 11 here, because AddSectionHeader wraps its inner numbers
        // 0 to 3 in a region.
        AddSectionHeader(builder, 11, "Trend", "Line And Scatter", "Use line charts for time-based changes and scatter charts for event-level performance.");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "chart-example-grid");
        // LineChart and the other chart properties build a new model on every get, so each render
        // passes fresh model instances to the chart components.
        AddChart(builder, 14, LineChart, "chart-example-card", "Example hourly line chart");
        AddChart(builder, 15, ScatterChart, "chart-example-card", "Example picker scatter chart");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(16, "section");
        builder.AddAttribute(17, "class", "chart-example-section");
        AddSectionHeader(builder, 18, "Density", "Bubble Chart", "Use bubble charts when the number of events in a bucket matters as much as the value.");
        AddChart(builder, 19, BubbleChart, "chart-example-wide", "Example density bubble chart");
        builder.CloseElement();

        builder.OpenElement(20, "section");
        builder.AddAttribute(21, "class", "chart-example-section");
        AddSectionHeader(builder, 22, "Plotly", "Interactive Analytics", "Use Plotly when zooming, heatmaps, contours, 3D surfaces, and dense exploratory views matter.");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "chart-example-grid");
        AddPlotlyChart(builder, 25, PlotlyHeatmapFigure, "plotly-example-card", "Plotly productivity heatmap example");
        AddPlotlyChart(builder, 26, PlotlySurfaceFigure, "plotly-example-card", "Plotly 3D productivity surface example");
        builder.CloseElement();
        builder.CloseElement();

        // Closes the outer section opened with sequence 2. Every Open call above must be matched
        // by a Close in reverse order, or the tree is malformed.
        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion takes one slot in the caller's sequence space, and numbering inside restarts at
    /// 0. That lets this helper be called several times with the same constant inner numbers.
    /// </summary>
    private static void AddAsideCard(RenderTreeBuilder builder, int sequence, string eyebrow, string value, string note)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PageAsideCard>(0);
        builder.AddComponentParameter(1, "Eyebrow", eyebrow);
        builder.AddComponentParameter(2, "Value", value);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "span");
            content.AddContent(1, note);
            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddSectionHeader(RenderTreeBuilder builder, int sequence, string kicker, string title, string description)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PageSectionHeader>(0);
        builder.AddComponentParameter(1, "Kicker", kicker);
        builder.AddComponentParameter(2, "Title", title);
        builder.AddComponentParameter(3, "Description", description);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Parameter names are passed as strings and matched at runtime. Renaming Model, Class or
    /// AriaLabel on AgrChart is therefore not caught by the compiler.
    /// </summary>
    private static void AddChart(RenderTreeBuilder builder, int sequence, AgrChartModel model, string cssClass, string ariaLabel)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<AgrChart>(0);
        builder.AddComponentParameter(1, "Model", model);
        builder.AddComponentParameter(2, "Class", cssClass);
        builder.AddComponentParameter(3, "AriaLabel", ariaLabel);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Mirrors AddChart but passes a prebuilt Plotly figure as the Figure parameter; the same
    /// string-name matching applies.
    /// </summary>
    private static void AddPlotlyChart(RenderTreeBuilder builder, int sequence, AgrPlotlyFigure figure, string cssClass, string ariaLabel)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<AgrPlotlyChart>(0);
        builder.AddComponentParameter(1, "Figure", figure);
        builder.AddComponentParameter(2, "Class", cssClass);
        builder.AddComponentParameter(3, "AriaLabel", ariaLabel);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The x values are minutes from 0 to 120 in steps of 30, matching the 08:00 to 10:00 labels in
    /// the third argument; the fourth argument repeats y with its unit. Both datasets pass true and
    /// 0.18m where the scatter and bubble examples pass false and 0.25m.
    /// </summary>
    private static AgrChartModel LineChart => new(
        "scatter",
        [
            new AgrChartDataset("North block", [
                new AgrChartPoint(0m, 42m, "08:00", "42 kg/hr"),
                new AgrChartPoint(30m, 58m, "08:30", "58 kg/hr"),
                new AgrChartPoint(60m, 66m, "09:00", "66 kg/hr"),
                new AgrChartPoint(90m, 61m, "09:30", "61 kg/hr"),
                new AgrChartPoint(120m, 74m, "10:00", "74 kg/hr")
            ], "rgb(37, 99, 235)", "rgba(37, 99, 235, 0.2)", true, 0.18m),
            new AgrChartDataset("South block", [
                new AgrChartPoint(0m, 36m, "08:00", "36 kg/hr"),
                new AgrChartPoint(30m, 47m, "08:30", "47 kg/hr"),
                new AgrChartPoint(60m, 55m, "09:00", "55 kg/hr"),
                new AgrChartPoint(90m, 63m, "09:30", "63 kg/hr"),
                new AgrChartPoint(120m, 60m, "10:00", "60 kg/hr")
            ], "rgb(22, 163, 74)", "rgba(22, 163, 74, 0.2)", true, 0.18m)
        ],
        new AgrChartOptions(
            "Hourly kg rate",
            "Minutes",
            "kg/hr",
            null,
            true,
            true,
            true,
            false,
            "kg/hr",
            null));

    /// <summary>
    /// Uses the same "scatter" type string as LineChart. It differs in the dataset flag (false), an
    /// extra trailing 4m, and a false sixth option argument. Picker labels repeat (A and B twice),
    /// so labels are not unique keys.
    /// </summary>
    private static AgrChartModel ScatterChart => new(
        "scatter",
        [
            new AgrChartDataset("Picker events", [
                new AgrChartPoint(8m, 32m, "Picker A", "12 kg"),
                new AgrChartPoint(18m, 44m, "Picker B", "17 kg"),
                new AgrChartPoint(34m, 68m, "Picker C", "21 kg"),
                new AgrChartPoint(51m, 54m, "Picker A", "15 kg"),
                new AgrChartPoint(73m, 83m, "Picker D", "24 kg"),
                new AgrChartPoint(96m, 71m, "Picker B", "20 kg")
            ], "rgba(124, 58, 237, 0.75)", "rgba(124, 58, 237, 0.22)", false, 0.25m, 4m)
        ],
        new AgrChartOptions(
            "Event cloud",
            "Minutes",
            "kg/hr",
            null,
            true,
            false,
            true,
            false,
            "kg/hr",
            null));

    /// <summary>
    /// Each point carries a fifth value that rises with the event count in its label: 3 events
    /// gives 8, 7 gives 13, 9 gives 15, and 15 gives 22.
    /// </summary>
    private static AgrChartModel BubbleChart => new(
        "bubble",
        [
            new AgrChartDataset("Event density", [
                new AgrChartPoint(15m, 38m, "3 events", "Early low band", 8m),
                new AgrChartPoint(35m, 52m, "7 events", "Early middle band", 13m),
                new AgrChartPoint(58m, 76m, "15 events", "Middle high band", 22m),
                new AgrChartPoint(86m, 63m, "9 events", "Late middle band", 15m),
                new AgrChartPoint(112m, 91m, "4 events", "Late high band", 10m)
            ], "rgba(217, 119, 6, 0.75)", "rgba(217, 119, 6, 0.28)", false, 0.25m, 4m)
        ],
        new AgrChartOptions(
            "Density buckets",
            "Minutes",
            "kg/hr",
            null,
            true,
            false,
            true,
            false,
            "kg/hr bucket",
            null));

    /// <summary>
    /// The heatmap and contour traces have different anonymous types, so the data array must be
    /// object[]; an implicitly typed array of them would not compile. Their x, y and z grids are
    /// duplicated, so an edit to one must be copied to the other or the contour lines drift off the
    /// cells.
    /// </summary>
    private static AgrPlotlyFigure PlotlyHeatmapFigure => new(
        ToJson(new object[]
        {
            new
            {
                // z has one row per y band (5) and one column per x time (9). For example, z[2][4]
                // = 18 is the 50-75 band at 09:00. An empty extra tag in a Plotly hovertemplate
                // hides the trace-name box.
                type = "heatmap",
                x = new[] { "08:00", "08:15", "08:30", "08:45", "09:00", "09:15", "09:30", "09:45", "10:00" },
                y = new[] { "0-25", "25-50", "50-75", "75-100", "100+" },
                z = new[]
                {
                    new[] { 1, 2, 3, 2, 1, 0, 0, 1, 0 },
                    new[] { 4, 6, 8, 7, 5, 3, 4, 5, 3 },
                    new[] { 2, 5, 11, 15, 18, 14, 10, 8, 5 },
                    new[] { 0, 2, 5, 9, 13, 16, 12, 9, 6 },
                    new[] { 0, 0, 1, 3, 6, 8, 10, 7, 4 }
                },
                colorscale = "Viridis",
                hovertemplate = "%{z} events<br>%{x}<br>%{y} kg/hr<extra></extra>"
            },
            new
            {
                type = "contour",
                x = new[] { "08:00", "08:15", "08:30", "08:45", "09:00", "09:15", "09:30", "09:45", "10:00" },
                y = new[] { "0-25", "25-50", "50-75", "75-100", "100+" },
                z = new[]
                {
                    new[] { 1, 2, 3, 2, 1, 0, 0, 1, 0 },
                    new[] { 4, 6, 8, 7, 5, 3, 4, 5, 3 },
                    new[] { 2, 5, 11, 15, 18, 14, 10, 8, 5 },
                    new[] { 0, 2, 5, 9, 13, 16, 12, 9, 6 },
                    new[] { 0, 0, 1, 3, 6, 8, 10, 7, 4 }
                },
                showscale = false,
                contours = new { coloring = "lines" },
                line = new { color = "rgba(255,255,255,0.65)", width = 1 }
            }
        }),
        ToJson(new
        {
            title = "Picker event density by time and kg/hr band",
            margin = new { l = 58, r = 18, t = 48, b = 48 },
            xaxis = new { title = "Session time" },
            yaxis = new { title = "kg/hr band" },
            paper_bgcolor = "rgba(0,0,0,0)",
            plot_bgcolor = "rgba(0,0,0,0)"
        }),
        ToJson(DefaultPlotlyConfig));

    /// <summary>
    /// A single trace allows an implicitly typed array here. z has 5 rows, one per block, and 6
    /// columns, one per time: z[4][3] = 86 is Block E at 09:30.
    /// </summary>
    private static AgrPlotlyFigure PlotlySurfaceFigure => new(
        ToJson(new[]
        {
            new
            {
                type = "surface",
                x = new[] { "08:00", "08:30", "09:00", "09:30", "10:00", "10:30" },
                y = new[] { "Block A", "Block B", "Block C", "Block D", "Block E" },
                z = new[]
                {
                    new[] { 38, 52, 61, 66, 58, 49 },
                    new[] { 28, 46, 70, 82, 76, 62 },
                    new[] { 42, 55, 65, 72, 81, 74 },
                    new[] { 31, 44, 57, 63, 69, 60 },
                    new[] { 48, 62, 79, 86, 78, 68 }
                },
                colorscale = "Turbo",
                hovertemplate = "%{y}<br>%{x}<br>%{z} kg/hr<extra></extra>"
            }
        }),
        ToJson(new
        {
            title = "Productivity surface across block and time",
            margin = new { l = 0, r = 0, t = 48, b = 0 },
            scene = new
            {
                xaxis = new { title = "Time" },
                yaxis = new { title = "Block" },
                zaxis = new { title = "kg/hr" },
                camera = new { eye = new { x = 1.55, y = 1.35, z = 0.85 } }
            },
            paper_bgcolor = "rgba(0,0,0,0)"
        }),
        ToJson(DefaultPlotlyConfig));

    /// <summary>
    /// A new dictionary is built on every get, so the two figures never share one config instance.
    /// Dictionary keys are written as-is, because the Web defaults set no key naming policy.
    /// </summary>
    private static Dictionary<string, object?> DefaultPlotlyConfig => new()
    {
        ["responsive"] = true,
        ["displaylogo"] = false
    };

    /// <summary>
    /// With the value typed as object, System.Text.Json serializes by runtime type. That is how
    /// anonymous objects, object[] elements and the dictionary emit their actual members.
    /// </summary>
    private static string ToJson(object value) => JsonSerializer.Serialize(value, JsonOptions);
}
