/*
 * Immutable records for dashboard widget payloads: a metric summary holds metrics plus labelled
 * breakdowns, each nesting its own metrics, and an alert list holds severity, title and detail
 * strings.
 */
using System.Collections.Generic;

namespace Talredex.Dashboard
{
	// DICTIONARY DASHBOARD WIDGET START: 3df3cb99-7219-4ac0-b8be-d8b811bf77bf
	public sealed record DashboardMetricSummaryPayload(
		IReadOnlyList<DashboardMetric>    Metrics,
		IReadOnlyList<DashboardMetricBreakdown> Breakdowns);

	/// <summary>
	/// Value is nullable, and Text and Unit default to null when omitted.
	/// </summary>
	public sealed record DashboardMetric(
	    string   Key,
		string   Label,
		decimal? Value,
		string   Text = null,
		string   Unit = null);

	public sealed record DashboardMetricBreakdown(
		string                      Label,
		IReadOnlyList<DashboardMetric> Metrics);

	public sealed record DashboardAlertListPayload(
		IReadOnlyList<DashboardAlert> Alerts);

	public sealed record DashboardAlert(
		string Severity,
		string Title,
		string Detail);
	// DICTIONARY DASHBOARD WIDGET END: 3df3cb99-7219-4ac0-b8be-d8b811bf77bf
}
