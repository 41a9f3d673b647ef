namespace Yummy.Work.Reporting;

/// <summary>
/// Executes the certified observed-work query and exposes the result under every report lens through
/// the shared capability evaluator.
/// </summary>
public sealed class RecordedWorkReportService {
	/// <summary>
	/// Required and never null after construction.
	/// </summary>
	private readonly IRecordedWorkReportSource source;

	public RecordedWorkReportService( IRecordedWorkReportSource source ) {
		this.source = source ?? throw new ArgumentNullException( nameof( source ) );
	}

	public async Task<RecordedWorkReportResult> ExecuteAsync(
		RecordedWorkReportRequest request,
		RecordedWorkReportExecutionPolicy policy,
		CancellationToken cancellationToken = default
	) {
		ArgumentNullException.ThrowIfNull( request );
		ArgumentNullException.ThrowIfNull( policy );

		// Normalizes before validating so the query scope and the result are built from the same
		// request.
		request = request.Normalize();
		request.Validate();
		policy.Validate();

		// Only the scope and rate-use policy go to the source. The intent is applied afterwards
		// during the build.
		var sourceResult = await source.QueryAsync( request.Scope, policy.RateUsePolicy, cancellationToken );
		return RecordedWorkReportResultBuilder.Build( request, policy.Intent, sourceResult );
	}
}
