// Chart wrappers for AgrChart (Chart.js) and AgrPlotlyChart (Plotly). The libraries are the npm
// builds beside this file (chart.js 4.6.1; plotly.js-cartesian-dist-min 4.1.1, the 2D traces such
// as scatter, bar, heatmap and contour), loaded on first use unless the host page has loaded them.

const charts = new WeakMap();
const loading = new Map();

function loadLibrary(globalName, file) {
    if (window[globalName]) {
        return Promise.resolve(window[globalName]);
    }
    if (!loading.has(file)) {
        loading.set(file, new Promise((resolve, reject) => {
            const script = document.createElement("script");
            script.src = new URL(file, import.meta.url).href;
            script.onload = () => resolve(window[globalName]);
            script.onerror = () => {
                loading.delete(file);
                reject(new Error(`Could not load ${file}`));
            };
            document.head.appendChild(script);
        }));
    }
    return loading.get(file);
}

function tickLabel(options, value, fallback) {
    const labels = options.xTickLabels || {};
    return labels[String(value)] ?? fallback ?? String(value);
}

// Turns an AgrChartModel (type, datasets of {x, y, label, detail, radius} points, options) into a
// Chart.js configuration. Bar charts get a category axis built from the points' x values.
function toConfig(model) {
    const options = model.options || {};
    const datasets = model.datasets || [];
    const isBar = model.type === "bar";
    const xValues = isBar
        ? [...new Set(datasets.flatMap(set => (set.data || []).map(point => point.x)))].sort((a, b) => a - b)
        : [];

    const chartDatasets = datasets.map(set => {
        const points = set.data || [];
        const dataset = {
            label: set.label,
            borderColor: set.borderColor ?? undefined,
            backgroundColor: set.backgroundColor ?? undefined,
            showLine: set.showLine,
            tension: set.tension,
            pointRadius: points.map(point => point.radius ?? set.pointRadius),
            borderWidth: set.borderWidth,
            yAxisID: set.yAxisId || "y",
            fill: set.fill ?? false,
            hideFromLegend: set.hideFromLegend,
            points
        };
        dataset.data = isBar
            ? xValues.map(x => points.find(point => point.x === x)?.y ?? null)
            : points.map(point => ({ x: point.x, y: point.y, r: point.radius ?? set.pointRadius }));
        return dataset;
    });

    const scales = {
        x: {
            type: isBar ? "category" : "linear",
            stacked: !!options.stacked,
            title: { display: !!options.xTitle, text: options.xTitle || "" },
            ticks: isBar || !options.xTickLabels ? {} : { callback: value => tickLabel(options, value) }
        },
        y: {
            beginAtZero: options.beginYAtZero !== false,
            stacked: !!options.stacked,
            title: { display: !!options.yTitle, text: options.yTitle || "" }
        }
    };
    if (options.y2Title || chartDatasets.some(set => set.yAxisID === "y2")) {
        scales.y2 = {
            position: "right",
            beginAtZero: options.beginYAtZero !== false,
            grid: { drawOnChartArea: false },
            title: { display: !!options.y2Title, text: options.y2Title || "" }
        };
    }

    const suffix = options.tooltipSuffix ? " " + options.tooltipSuffix : "";
    return {
        type: model.type,
        data: {
            labels: isBar
                ? xValues.map(x => tickLabel(options, x, datasets.flatMap(set => set.data || []).find(point => point.x === x)?.label))
                : undefined,
            datasets: chartDatasets
        },
        options: {
            responsive: options.responsive !== false,
            maintainAspectRatio: !!options.maintainAspectRatio,
            scales,
            plugins: {
                legend: {
                    display: options.showLegend !== false,
                    labels: { filter: item => !chartDatasets[item.datasetIndex]?.hideFromLegend }
                },
                tooltip: {
                    callbacks: {
                        label: context => {
                            const point = isBar
                                ? context.dataset.points.find(p => p.x === xValues[context.dataIndex])
                                : context.dataset.points[context.dataIndex];
                            const text = point?.detail ?? `${context.parsed.y}${suffix}`;
                            return point?.label && !isBar ? `${context.dataset.label}: ${point.label} · ${text}` : `${context.dataset.label}: ${text}`;
                        }
                    }
                }
            }
        }
    };
}

export async function renderChart(canvas, model) {
    const Chart = await loadLibrary("Chart", "./lib/chart.umd.min.js");
    charts.get(canvas)?.destroy();
    charts.set(canvas, new Chart(canvas, toConfig(model)));
}

export function destroyChart(canvas) {
    charts.get(canvas)?.destroy();
    charts.delete(canvas);
}

export async function renderPlotly(element, dataJson, layoutJson, configJson) {
    const Plotly = await loadLibrary("Plotly", "./lib/plotly-cartesian.min.js");
    await Plotly.react(element, JSON.parse(dataJson || "[]"), JSON.parse(layoutJson || "{}"), JSON.parse(configJson || "{}"));
}

export function destroyPlotly(element) {
    window.Plotly?.purge(element);
}
