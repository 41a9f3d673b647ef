using System;

namespace Yummy.Work.Reporting;

/// <summary>Identity shared by a projected and host-reconciled recorded-work amount unit.</summary>
public sealed record RecordedWorkAmountIdentity(
    string? OrgCode,
    int ContractorId,
    int EmployeeId,
    int? SessionId,
    DateTime WorkDate,
    string? SourceUnitKey = null);
