/*
 * Carries one contractor's part of a work session and rolls such rows up into contractor-free
 * session summaries. Its fields pass straight to the ContractorSessionSummary base, except Table,
 * which it keeps itself. ToLightSessions groups rows by session and merges the per-contractor
 * figures.
 */
using System.Text.Json.Serialization;
using Talredex.Work;
using Yummy.Performance;
using Yummy.Work;

namespace Yummy.Performance;

[Obsolete("Use Talredex.Work.ContractorSessionSummary")]
public record LightContractorSession(
int?              SessionId,
string          SessionTitle,
DateTime          WorkDate,
string        DivisionCode,
string        DivisionName,
int          LocationId,
string         LocationName,
int              ActivityId,
string          ActivityName,
int          ContractorId,
string         ContractorName,
int           EmployerId,
string           OrgCode,
int            WorkerCount,
DateTimeOffset        StartTime,
DateTimeOffset?       FinishTime,
bool               IsOngoing,
string?     PayCalculator,
WorkSourceTable      Table) :
    ContractorSessionSummary(
        SessionId,
        SessionTitle,
        WorkDate,
        DivisionCode,
        DivisionName,
        LocationId,
        LocationName,
        ActivityId,
        ActivityName,
        ContractorId,
        ContractorName,
        EmployerId,
        OrgCode,
        WorkerCount,
        StartTime,
        FinishTime,
        IsOngoing,
        PayCalculator,
        0
    )
{
    /// <summary>
    /// For example, rows with 3 and 5 workers, starts 07:00 and 06:30, and finishes 15:00 and null
    /// give 8 workers, start 06:30 and finish 15:00. Max skips null finishes and yields null only
    /// when every finish is null. A session is ongoing if any row is.
    /// </summary>
    public static IEnumerable<LightSession> ToLightSessions(
        IEnumerable<LightContractorSession> contractorSessions) =>
        from ca in contractorSessions
        group ca by new
        {
            // The key leaves out contractor and employer, so their rows merge. It includes Table,
            // so rows from different source tables stay apart even with the same SessionId.
            ca.SessionId, ca.SessionTitle, ca.WorkDate, ca.DivisionCode,
            ca.DivisionName, ca.LocationId, ca.LocationName, ca.ActivityId,
            ca.ActivityName, ca.OrgCode, ca.PayCalculator, ca.Table
        }
        into g
        select new LightSession(g.Key.SessionId, g.Key.SessionTitle,
                g.Key.WorkDate, g.Key.DivisionCode, g.Key.DivisionName,
                g.Key.LocationId, g.Key.LocationName, g.Key.ActivityId, g.Key.ActivityName,
                g.Key.OrgCode,
                g.Sum(a => a.WorkerCount),
                g.Min(a => a.StartTime),
                g.Max(a => a.FinishTime),
                g.Any(a => a.IsOngoing),
                g.Key.PayCalculator,
                g.Key.Table
            )
            ;

    /// <summary>
    /// The base constructor receives no Table, so this property holds the positional value.
    /// </summary>
    public WorkSourceTable Table { get; init; } = Table;
}
