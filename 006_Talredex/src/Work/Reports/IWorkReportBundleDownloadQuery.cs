using System.Threading;
using System.Threading.Tasks;
using Talredex.Central;

namespace Talredex.Work.Reports;

public interface IWorkReportBundleDownloadQuery
{
    /// <summary>
    /// The cancellation token is optional.
    /// </summary>
    Task<WorkReportBundleResult> DownloadAsync(
        WorkReportBundleRequest request,
        CancellationToken cancellationToken = default);
}

public interface IWorkReportHostQuery
{
    /// <summary>
    /// Builds one artifact for one host organisation.
    /// </summary>
    Task<WorkReportHostResult> CreateArtifactAsync(
        WorkReportHostRequest request,
        CancellationToken cancellationToken = default);
}

public interface IWorkReportHostQueryFactory
{
    /// <summary>
    /// Reports an organisation it cannot query as a failed Result.
    /// </summary>
    Result<IWorkReportHostQuery> Create(TalredexOrganisation organisation);
}

public enum WorkReportArtifactKind
{
    /// <summary>
    /// Starts at 1, so zero is not a valid artifact kind.
    /// </summary>
    ProductionDetailCsv = 1,
    WorkerSessionCsv = 2,
    LabourHireInvoiceBreakdownCsv = 3
}

public enum WorkReportBundleFailureCode
{
    /// <summary>
    /// Failure codes start at 1, so zero means no code has been set.
    /// </summary>
    InvalidRequest = 1,
    AuthenticationRequired = 2,
    PermissionDenied = 3,
    AccessDenied = 4,
    BundleTooLarge = 5,
    BundleUnavailable = 6,
    NetworkError = 7,
    InvalidResponse = 8
}

public enum WorkReportHostStatus
{
    Loaded = 0,
    NoRecords = 1,
    Failed = 2,
    Unsupported = 3,
    /// <summary>
    /// ReportingDisabled is distinct from Unsupported.
    /// </summary>
    ReportingDisabled = 4
}

public enum WorkReportOrganisationVisibility
{
    /// <summary>
    /// Zero is EmployerContributions, so the default is the narrower view.
    /// </summary>
    EmployerContributions = 0,
    FullOrganisation = 1
}
