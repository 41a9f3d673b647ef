using System.Collections.Immutable;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Yummy;

namespace Yummy.Payroll.LabourCosts;

/// <summary>
/// <para>
/// Describes the sampled-session pay generation outcome when the main payroll metric pass still yields no pay items.
/// 描述发生在主工资核算阶段仍然算不出工资项时，抽样会话到底卡在了哪里。
/// </para>
/// </summary>
public sealed record WorkerSessionPayDiagnostic(
    string DiagnosticVersion,
    string SourceOrgCode,
    int SourceContractorId,
    DateTime WorkDate,
    int RequestedSessionLimit,
    int AvailableRateCompleteSessionCount,
    int SelectedSessionCount,
    bool WasSessionSampleTruncated,
    long SessionQueryElapsedMilliseconds,
    long GeneratePayItemsElapsedMilliseconds,
    DateTimeOffset ObservedAt,
    IReadOnlyList<string> SessionLoadFailures,
    IReadOnlyList<WorkerSessionPayDiagnosticEntry> Entries,
    WorkerSessionPayDiagnosticSummary Summary);
