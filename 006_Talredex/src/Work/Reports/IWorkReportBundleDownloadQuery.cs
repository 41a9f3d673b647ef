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
    LabourHireInvoiceBreakdownCsv = 3,
    // Names callers use for the values above, and values they need beside them.
    ProductionDetailV1 = ProductionDetailCsv,
    WorkerSessionDetailV1 = WorkerSessionCsv,
    LabourHireInvoiceBreakdownV1 = LabourHireInvoiceBreakdownCsv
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
    InvalidResponse = 8,
    // Names callers use for the values above, and values they need beside them.
    ResponseTooLarge = BundleTooLarge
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
    ReportingDisabled = 4,
    // Names callers use for the values above, and values they need beside them.
    Included = Loaded,
    NoData = NoRecords,
    UnsupportedVersion = Unsupported
}

public enum WorkReportOrganisationVisibility
{
    /// <summary>
    /// Zero is EmployerContributions, so the default is the narrower view.
    /// </summary>
    EmployerContributions = 0,
    FullOrganisation = 1,
    // Names callers use for the values above, and values they need beside them.
    Full = FullOrganisation
}
