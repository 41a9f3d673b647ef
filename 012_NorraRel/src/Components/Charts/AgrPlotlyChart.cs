using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace NorraRel.Components.Charts;

/// <summary>
/// Plotly counterpart of AgrChart: draws a figure given as trace, layout and config JSON into a div
/// through the shared chart module.
/// </summary>
public class AgrPlotlyChart : ComponentBase, IAsyncDisposable
{
	private ElementReference host;
	private IJSObjectReference? module;
	private AgrPlotlyFigure? renderedFigure;

	[Inject] private IJSRuntime JS { get; set; } = null!;

	[Parameter] public AgrPlotlyFigure? Figure { get; set; }
	[Parameter] public string? Class { get; set; }
	[Parameter] public string AriaLabel { get; set; } = "Chart";

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "agr-plotly-chart " + Class);
		builder.AddAttribute(2, "aria-label", AriaLabel);
		builder.AddAttribute(3, "role", "img");
		builder.AddElementReferenceCapture(4, value => host = value);
		builder.CloseElement();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// As in AgrChart: a new figure instance redraws, the same instance does not.
		if (Figure is null || ReferenceEquals(renderedFigure, Figure))
			return;

		module ??= await JS.InvokeAsync<IJSObjectReference>(
			"import",
			"./_content/NorraRel/charts/norrarel-charts.js");

		await module.InvokeVoidAsync("renderPlotly", host, Figure.DataJson, Figure.LayoutJson, Figure.ConfigJson);
		renderedFigure = Figure;
	}

	public async ValueTask DisposeAsync()
	{
		if (module is not null)
		{
			try
			{
				await module.InvokeVoidAsync("destroyPlotly", host);
				await module.DisposeAsync();
			}
			catch (JSDisconnectedException)
			{
			}
		}
	}
}
