/*
 * Declares the chart data records and a Blazor component that draws a chart on a canvas through a
 * JavaScript module. The component renders a shell div with an optional title, a wrapped canvas
 * and an optional empty-state message. After each render it passes the canvas and the whole Model
 * to the module's renderChart. It redraws only when a different Model instance arrives. On
 * disposal it asks the module to destroy the chart and then releases the module.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace NorraRel.Components.Charts;

public sealed record AgrChartDataset(
	string Label,
	IReadOnlyList<AgrChartPoint> Data,
	string? BorderColor = null,
	string? BackgroundColor = null,
	bool ShowLine = false,
	decimal Tension = 0.25m,
	decimal PointRadius = 3m,
	decimal BorderWidth = 2m,
	string? YAxisId = null,
	object? Fill = null,
	bool HideFromLegend = false);

public sealed record AgrChartPoint(
	decimal X,
	decimal Y,
	string? Label = null,
	string? Detail = null,
	decimal? Radius = null);

public sealed record AgrChartOptions(
	string? Title = null,
	string? XTitle = null,
	string? YTitle = null,
	string? Y2Title = null,
	bool BeginYAtZero = true,
	bool ShowLegend = true,
	bool Responsive = true,
	bool MaintainAspectRatio = false,
	string? TooltipSuffix = null,
	IReadOnlyDictionary<decimal, string>? XTickLabels = null,
	bool Stacked = false,
	string? EmptyMessage = null);

public sealed record AgrPlotlyFigure(
	string DataJson,
	string LayoutJson,
	string ConfigJson);

public class AgrChart : ComponentBase, IAsyncDisposable
{
	private ElementReference canvas;
	private IJSObjectReference? module;
	/// <summary>
	/// Holds the last Model instance sent to JavaScript, so later renders with that same instance
	/// skip the interop call.
	/// </summary>
	private AgrChartModel? renderedModel;

	[Inject] private IJSRuntime JS { get; set; } = null!;

	[Parameter] public AgrChartModel? Model { get; set; }
	[Parameter] public string? Class { get; set; }
	[Parameter] public string AriaLabel { get; set; } = "Chart";

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		// A null Class still yields "agr-chart-shell " with a trailing space.
		builder.AddAttribute(1, "class", "agr-chart-shell " + Class);
		builder.AddAttribute(2, "b-vcbqtoo8uz");

		if (!string.IsNullOrWhiteSpace(Model?.Options?.Title))
		{
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "agr-chart-title");
			builder.AddAttribute(5, "b-vcbqtoo8uz");
			builder.AddContent(6, Model!.Options!.Title);
			builder.CloseElement();
		}

		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "agr-chart-canvas-wrap");
		builder.AddAttribute(9, "b-vcbqtoo8uz");
		builder.OpenElement(10, "canvas");
		builder.AddAttribute(11, "aria-label", AriaLabel);
		builder.AddAttribute(12, "role", "img");
		builder.AddAttribute(13, "b-vcbqtoo8uz");
		// The reference is filled in only once the element is rendered, which is why drawing waits
		// for OnAfterRenderAsync.
		builder.AddElementReferenceCapture(14, value => canvas = value);
		builder.CloseElement();
		builder.CloseElement();
		// The empty message shows only when set and no dataset holds a point.
		if (!string.IsNullOrWhiteSpace(Model?.Options?.EmptyMessage) && Model!.Datasets.All(set => set.Data.Count == 0))
		{
			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "agr-chart-empty");
			builder.AddContent(17, Model.Options!.EmptyMessage);
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// The check is by reference, so changing fields inside the same Model instance never
		// redraws; assign a new instance instead.
		if (Model is null || ReferenceEquals(renderedModel, Model))
			return;

		// The module is imported on the first render that has a Model and is reused afterwards.
		module ??= await JS.InvokeAsync<IJSObjectReference>(
			"import",
			"./_content/NorraRel/charts/norrarel-charts.js");

		await module.InvokeVoidAsync("renderChart", canvas, Model);
		// This is set only after renderChart succeeds, so a failed call is retried on the next
		// render.
		renderedModel = Model;
	}

	public async ValueTask DisposeAsync()
	{
		if (module is not null)
		{
			// JSDisconnectedException is ignored because the circuit can already be gone while the
			// component is being disposed.
			try
			{
				await module.InvokeVoidAsync("destroyChart", canvas);
				await module.DisposeAsync();
			}
			catch (JSDisconnectedException)
			{
			}
		}
	}
}
