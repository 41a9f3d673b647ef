/*
 * Declares four immutable records that hold work-activity totals (counts, hours, piece quantities)
 * at overall, organisation and location level, plus an organisation code and name pair; they carry
 * no logic and compare by value.
 */
using System;

namespace Talredex.Work.Activity;

public record WorkActivitySummary
{
    public int HostCount { get; init; }

    public int EmployerCount { get; init; }

    public int SessionCount { get; init; }

    public int ActiveSessionCount { get; init; }

    public int WorkerCount { get; init; }

    public int ActiveWorkerCount { get; init; }

    public int UniqueEmployeeCount { get; init; }

    public int ActiveUniqueEmployeeCount { get; init; }

    /// <summary>
    /// Nullable, unlike the employee counts, so when unset it stays null rather than zero.
    /// </summary>
    public int? UniqueWorkerCount { get; init; }

    public int? ActiveUniqueWorkerCount { get; init; }

    public bool HasCompleteWorkerIdentity { get; init; }

    public decimal TotalHours { get; init; }

    public decimal TotalPieceQuantity { get; init; }
}

public record OrganisationWorkActivitySummary
{
    public int SessionCount { get; init; }

    public int ActiveSessionCount { get; init; }

    public int WorkerCount { get; init; }

    public int ActiveWorkerCount { get; init; }

    public int UniqueEmployeeCount { get; init; }

    public int ActiveUniqueEmployeeCount { get; init; }

    public int? UniqueWorkerCount { get; init; }

    public int? ActiveUniqueWorkerCount { get; init; }

    public bool HasCompleteWorkerIdentity { get; init; }

    public decimal TotalHours { get; init; }

    public decimal TotalPieceQuantity { get; init; }

    /// <summary>
    /// Set from the UTC clock at construction unless an initializer supplies it; a with copy keeps
    /// the source value, and because it joins record equality, otherwise identical summaries made
    /// at different moments are unequal.
    /// </summary>
    public DateTimeOffset GeneratedAt { get; init; } = DateTimeOffset.UtcNow;
}

public record WorkActivityLocationSummary
{
    /// <summary>
    /// Defaults to empty so these strings are non-null unless explicitly assigned null.
    /// </summary>
    public string OrganisationCode { get; init; } = "";

    public string LocationId { get; init; } = "";

    public string LocationName { get; init; } = "";

    public int SessionParticipantCount { get; init; }

    public int ActiveSessionParticipantCount { get; init; }

    public int UniqueEmployeeCount { get; init; }

    public int ActiveUniqueEmployeeCount { get; init; }

    public int? UniqueWorkerCount { get; init; }

    public int? ActiveUniqueWorkerCount { get; init; }

    public bool HasCompleteWorkerIdentity { get; init; }

    public decimal EstimatedHours { get; init; }
}

public record OrganisationDisplay
{
    public string Code { get; init; } = "";

    public string Name { get; init; } = "";
}
