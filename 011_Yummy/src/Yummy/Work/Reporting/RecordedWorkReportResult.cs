/*
 * Builds a Work-report result from a request, an intent and a source result, then checks it for
 * consistency. Build normalizes and validates the inputs and projects the source facts into a
 * report. It then assesses the requested lens against the source capabilities, using the measures
 * that RequiredMeasures picks for that lens, and rolls per-fact reviews into summaries. It
 * finishes by calling Validate, so a result whose lens, organisation, period or contractors
 * disagree with the request throws instead of being returned.
 */
namespace Yummy.Work.Reporting;

/// <summary>
/// Combines the capability decision, evidence-backed report projection, and governance summary carried
/// together at a Work-report consumer boundary.
/// </summary>
/// <param name="ContractVersion">Versioned result contract for UI and downstream payload guards.</param>
/// <param name="Request">Effective report request that produced this result.</param>
/// <param name="LensAssessment">Requested-lens decision and disclosed substitutions.</param>
/// <param name="Capabilities">Evidence-to-capability context and component inventory.</param>
/// <param name="Report">Certified evidence-backed observed-work projection.</param>
/// <param name="Reviews">Material review codes that affect fact certification.</param>
public sealed record RecordedWorkReportResult(
	string ContractVersion,
	RecordedWorkReportRequest Request,
	WorkReportLensAssessment LensAssessment,
	WorkReportCapabilityEnvelope Capabilities,
	RecordedWorkReportProjection Report,
	IReadOnlyList<RecordedWorkReviewSummary> Reviews
) {
	public void Validate() {
		if (string.IsNullOrWhiteSpace( ContractVersion ))
			throw new InvalidOperationException( "A Work-report result contract version is required." );

		Request.Validate();
		Capabilities.Validate();
		Report.Validate();

		// The assessment must be present and cover the same lens that was requested.
		if (LensAssessment is null || LensAssessment.Lens != Request.Lens)
			throw new InvalidOperationException( "The Work-report lens assessment must match the request." );

		// Only calendar dates are compared, so a period starting at 08:00 still matches a scope
		// that starts at midnight on the same day.
		if (Capabilities.Context.OrgCode != Request.Scope.OrgCode
			|| Capabilities.Context.PeriodStart.Date != Request.Scope.PeriodStart.Date
			|| Capabilities.Context.PeriodEnd.Date != Request.Scope.PeriodEnd.Date
			|| Report.SourceContext.OrgCode != Request.Scope.OrgCode
			|| Report.SourceContext.PeriodStart.Date != Request.Scope.PeriodStart.Date
			|| Report.SourceContext.PeriodEnd.Date != Request.Scope.PeriodEnd.Date
		)
			throw new InvalidOperationException( "Work-report result contexts must match the requested scope." );

		// Every production-detail row's contractor must be in the requested contractor set; an
		// empty detail list passes.
		if (Report.ProductionDetail.Any( row => !Request.Scope.ContractorIds.Contains( row.Fact.Identity.ContractorId ) ))
			throw new InvalidOperationException( "Work-report result contains a contractor outside the requested scope." );

		if (Reviews is null)
			throw new InvalidOperationException( "A Work-report review summary is required." );
	}
}

public static class RecordedWorkReportResultBuilder {
	/// <summary>
	/// Stored as ContractVersion; Validate only requires that it is not blank.
	/// </summary>
	public const string Version = "recorded-work-report-result-v1";

	public static RecordedWorkReportResult Build(
		RecordedWorkReportRequest request,
		WorkReportIntent intent,
		RecordedWorkReportSourceResult source
	) {
		ArgumentNullException.ThrowIfNull( request );
		ArgumentNullException.ThrowIfNull( intent );
		ArgumentNullException.ThrowIfNull( source );

		// The request is normalized before validation, so both the checks and the stored result
		// use the normalized form.
		request = request.Normalize();
		request.Validate();
		intent.Validate();
		source.Capabilities.Validate();
		source.Facts.Validate();

		var report = RecordedWorkReportProjector.Project( source.Facts );
		var assessment = WorkReportCapabilityEvaluator.Assess( intent, source.Capabilities, request.Lens, RequiredMeasures( request.Lens ) );
		// Each review on each fact is flattened and grouped by its code and message pair. Distinct
		// fact identities and distinct worker-session identities are then counted, and the two
		// counts can differ when several facts share one session. Sorting by code, then ordinal
		// message, keeps the order stable.
		var reviewRows = report.ProductionDetail
			.SelectMany( row => row.Fact.Reviews.Select( review => new { row.Fact, Review = review } ) )
			.GroupBy( row => new { row.Review.Code, row.Review.Message } )
			.Select( group => new RecordedWorkReviewSummary(
				group.Key.Code,
				group.Key.Message,
				group.Select( row => row.Fact.Identity ).Distinct().Count(),
				group.Select( row => RecordedWorkReportProjection.ToWorkerSessionIdentity( row.Fact.Identity ) ).Distinct().Count()
			) )
			.OrderBy( review => review.Code )
			.ThenBy( review => review.Message, StringComparer.Ordinal )
			.ToArray();

		var result = new RecordedWorkReportResult( Version, request, assessment, source.Capabilities, report, reviewRows );
		// Cross-checks the projected report and capabilities against the request, so a source for
		// another scope throws here.
		result.Validate();
		return result;
	}

	/// <summary>
	/// PayableEstimate and PayrollCompatibility need the same two measures; any lens value not
	/// listed throws.
	/// </summary>
	public static IReadOnlyList<WorkReportMeasure> RequiredMeasures( WorkReportLens lens )
		=> lens switch {
			WorkReportLens.ProductionDetail => [WorkReportMeasure.UnitQuantity],
			WorkReportLens.Performance => [WorkReportMeasure.UnitQuantity, WorkReportMeasure.OperationalHours],
			WorkReportLens.PayableEstimate => [WorkReportMeasure.PayableHours, WorkReportMeasure.EffectivePayableRate],
			WorkReportLens.ContractorInvoice => [WorkReportMeasure.UnitQuantity, WorkReportMeasure.ContractorInvoiceRate],
			WorkReportLens.PayrollCompatibility => [WorkReportMeasure.PayableHours, WorkReportMeasure.EffectivePayableRate],
			_ => throw new ArgumentOutOfRangeException( nameof( lens ), lens, "Unknown Work-report lens." )
		};
}
