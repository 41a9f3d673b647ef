/*
 * Bundles one employee's expected employer, employment start date and desired pay transitions into
 * a single reconciliation request.
 */
using System;
using System.Collections.Generic;
using Yummy.Employees.Employment;

namespace NorraRel.Farm.Contracts;

public sealed record EmploymentPayTimelineReconciliationRequest(
    int EmployeeId,
    int ExpectedEmployerId,
    DateTime EmploymentStartDate,
    IReadOnlyList<EmploymentWorkspacePayTransition> DesiredTransitions);
