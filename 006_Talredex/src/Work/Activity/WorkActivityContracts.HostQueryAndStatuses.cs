using System.Threading.Tasks;
using Talredex.Central;

namespace Talredex.Work.Activity;

public interface IWorkActivityHostQuery
{
    /// <summary>
    /// Returns the status inside the result rather than wrapping it in Result.
    /// </summary>
    Task<OrganisationWorkActivityResult> GetActivityAsync(
        WorkActivityHostRequest request);

    Task<WorkSessionWorkersResult> GetSessionWorkersAsync(
        WorkSessionHostWorkersRequest request);
}

public interface IWorkActivityHostQueryFactory
{
    /// <summary>
    /// The factory returns a failed Result instead of throwing when it cannot build a query for an
    /// organisation.
    /// </summary>
    Result<IWorkActivityHostQuery> Create(TalredexOrganisation organisation);
}

public enum WorkActivityHostStatus
{
    Loaded = 0,
    NoActivity = 1,
    Failed = 2,
    Unsupported = 3,
    Assembling = 4,
    NotAvailable = 5,
    // Names callers use for the values above, and values they need beside them.
    Success = Loaded,
    Preparing = Assembling,
    Unavailable = NotAvailable
}

/// <summary>
/// There is no value 2, so do not assume the values are consecutive.
/// </summary>
public enum WorkSessionSourceTable
{
    Aggregate = 0,
    Timesheet = 1,
    /// <summary>
    /// Explicit values are stored, so keep them as they are.
    /// </summary>
    TeamPick = 3,
    PickRecord = 4,
    PackingPunnet = 5,
    PackingTray = 6,
    Piecework = 7,
    // Names callers use for the values above, and values they need beside them.
    TimeSheet = Timesheet,
    CheckIn = 8,
    BlockCut = 9,
    BlockUnit = 10
}

public enum WorkParticipantActivityState
{
    /// <summary>
    /// Zero is Unknown, so an unset state claims nothing.
    /// </summary>
    Unknown = 0,
    Ongoing = 1,
    Finished = 2,
    Incomplete = 3,
    NeedsReview = 4,
    // Names callers use for the values above, and values they need beside them.
    Complete = Finished,
    InvalidStart = Incomplete,
    Indeterminate = NeedsReview
}
