namespace Yummy.Employees.Employment;

/// <summary>
/// One candidate/target association in a host-allocation preview.
/// </summary>
public sealed record HostAllocationPreviewSelection(
    int HomeEmployeeId,
    int? HostContractorId,
    HostAllocationResolution Resolution = HostAllocationResolution.Automatic);
