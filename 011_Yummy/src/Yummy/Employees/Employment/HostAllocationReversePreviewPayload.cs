/*
 * Groups reverse-preview items under one pair of home and host organisation codes, with an
 * optional status message that defaults to null.
 */
namespace Yummy.Employees.Employment;

public sealed record HostAllocationReversePreviewPayload(
    string HomeOrganisationCode,
    string HostOrganisationCode,
    IReadOnlyList<HostAllocationReversePreviewItem> Items,
    string? StatusMessage = null);
