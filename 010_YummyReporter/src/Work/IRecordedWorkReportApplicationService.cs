/*
 * Declares an asynchronous, cancellable operation that turns a recorded-work report artifact
 * request into a result.
 */
namespace Yummy.Reporter.Work;

public interface IRecordedWorkReportApplicationService
{
    Task<RecordedWorkReportArtifactApplicationResult> CreateArtifactAsync(RecordedWorkReportArtifactApplicationRequest request, CancellationToken cancellationToken = default);
}
