/*
 * Immutable, init-only records describe a work session for display: WorkSessionSummary bundles a
 * WorkSessionKey, context, rollup, time and piecework summaries and per-employer contributions,
 * each nesting its contractor contributions. Strings default to empty, arrays to empty and
 * record-typed members to new instances, so only the nullable members start as null.
 */
using System;
using Talredex.Work.Sessions;

namespace Talredex.Work.Activity;

/// <summary>
/// Records compare by value, so any EmployerDisplay left at its defaults equals Unknown.
/// </summary>
public record EmployerDisplay
{
    public int EmployerId { get; init; }

    public string Code { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    /// <summary>No employer known: id 0 and empty code and name.</summary>
    public static EmployerDisplay Unknown { get; } = new();
}

public record ContractorDisplay
{
    public string OrganisationCode { get; init; } = string.Empty;
    public int ContractorId { get; init; }
    public int EmployerId { get; init; }
    public string Name { get; init; } = string.Empty;
}

public record WorkSessionKey
{
    public string OrganisationCode { get; init; } = string.Empty;

    public int SessionId { get; init; }

    public string SessionTitle { get; init; } = string.Empty;

    public DateTime WorkDate { get; init; }

    public string DivisionCode { get; init; } = string.Empty;

    public int LocationId { get; init; }

    public int ActivityId { get; init; }

    public WorkSessionSourceTable SourceTable { get; init; }
}

public record WorkSessionSummary
{
    public WorkSessionContext Session { get; init; } = new();

    public WorkSessionRollup Rollup { get; init; } = new();

    public WorkSessionKey Key { get; init; } = new();

    public string Title { get; init; } = string.Empty;

    public string DivisionCode { get; init; } = string.Empty;

    public string DivisionName { get; init; } = string.Empty;

    /// <summary>
    /// Nullable here, while WorkSessionKey holds location and activity as plain ints that default
    /// to 0.
    /// </summary>
    public int? LocationId { get; init; }

    public int? ActivityId { get; init; }

    public DateTime? StartedAt { get; init; }

    public DateTime? FinishedAt { get; init; }

    public bool IsActive { get; init; }

    public int WorkerCount { get; init; }

    /// <summary>
    /// Record equality compares array members by reference, so two summaries holding equal contents
    /// in separate arrays are not equal.
    /// </summary>
    public WorkMode[] WorkModes { get; init; } = [];

    public WorkSessionEmployerContribution[] Employers { get; init; } = [];

    public WorkSessionTimeSummary Time { get; init; } = new();

    public WorkSessionPieceworkSummary Piecework { get; init; } = new();
}

public record WorkSessionEmployerContribution
{
    public EmployerDisplay Employer { get; init; } = new();

    public int WorkerCount { get; init; }

    public WorkSessionContractorContribution[] Contractors { get; init; } = [];
}
