/*
 * Declares an asynchronous check that answers true or false for an artifact request within a given
 * report scope.
 */
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

public interface IRecordedWorkReportArtifactAuthorizer
{
    Task<bool> AuthorizeAsync(
        RecordedWorkReportArtifactRequest request,
        RecordedWorkReportScope scope,
        CancellationToken cancellationToken = default);
}
