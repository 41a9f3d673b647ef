/*
 * Immutable request records carry the inputs for moving or removing a pay transition, setting up
 * or repairing the initial pay anchor, and changing an employment start date. Each record pairs an
 * employee and its dates with a modification timestamp and a modifier name.
 */
using System;

namespace Talredex.Workplace.Employment;

/// <summary>
/// RepairSafePrerequisites defaults to false, so callers that omit it pass false.
/// </summary>
public sealed record MoveEmploymentPayTransitionRequest(
    int EmployeeId,
    DateTime OldEffectiveDate,
    DateTime NewEffectiveDate,
    int? ExpectedEmployerId,
    DateTimeOffset ModifiedAt,
    string Modifier,
    bool RepairSafePrerequisites = false);

public sealed record RemoveEmploymentPayTransitionRequest(
    int EmployeeId,
    DateTime EffectiveDate,
    int? ExpectedEmployerId,
    DateTimeOffset ModifiedAt,
    string Modifier);

/// <summary>
/// This record has the same fields as InitializeEmploymentPayAnchorRequest but is a separate record
/// type, so instances of the two never compare equal.
/// </summary>
public sealed record RepairInitialEmploymentPayAnchorRequest(
    int EmployeeId,
    int ContractorId,
    DateTime EmploymentStartDate,
    DateTimeOffset ModifiedAt,
    string Modifier);

public sealed record InitializeEmploymentPayAnchorRequest(
    int EmployeeId,
    int ContractorId,
    DateTime EmploymentStartDate,
    DateTimeOffset ModifiedAt,
    string Modifier);

public sealed record ChangeEmploymentStartRequest(
    int EmployeeId,
    int ContractorId,
    DateTime OldStartDate,
    DateTime NewStartDate,
    DateTimeOffset ModifiedAt,
    string Modifier);
