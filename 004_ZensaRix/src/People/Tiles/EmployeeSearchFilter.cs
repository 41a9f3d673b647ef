/*
 * A record of optional search criteria for text, period, activity, contractor, location, region
 * and host.
 */
namespace ZensaRix.People.Tiles;

public record EmployeeSearchFilter(string? SearchText,
    DateTime? PeriodStart,
    DateTime? PeriodEnd,
    int? ActivityId,
    int? ContractorId,
    int? LocationId,
    string? RegionName,
    string? HostCode);
