namespace Yummy.Performance;

/// <summary>
/// A warning given to a worker on a work day, of one of the warning types.
/// </summary>
public record Warning(
    Guid Id,
    int EmployeeId,
    DateTime WorkDate,
    int WarningTypeId,
    string Description,
    int? SessionId,
    DateTimeOffset IssuedAt,
    string IssuedBy);
