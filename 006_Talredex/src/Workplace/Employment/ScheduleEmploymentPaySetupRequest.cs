namespace Talredex.Workplace.Employment;

/// <summary>
/// One "schedule a new employment pay setup from a specific effective date"
/// request. <paramref name="ExpectedEmployerId"/> is caller-supplied employer
/// authorization evidence — the gateway's own labour-supply boundary scopes which
/// employee it will look up at all, but this domain is equally re-usable without
/// that gateway, so it still re-proves the employer itself rather than relying on
/// the caller having already done so. <paramref name="ModifiedAt"/> and
/// <paramref name="Modifier"/> are stamped onto every newly written row.
/// <paramref name="ExpectedContractorId"/>/<paramref name="ExpectedEmploymentStartDate"/>
/// are optional operator-supplied subject guards forwarded to the underlying
/// employment prerequisite proof; <see langword="null"/> keeps the existing
/// "most recent employment history row" behaviour for callers that omit them.
/// </summary>
public sealed record ScheduleEmploymentPaySetupRequest(
    int EmployeeId,
    int? ExpectedEmployerId,
    DateTime EffectiveDate,
    EmploymentPaySetup PaySetup,
    DateTimeOffset ModifiedAt,
    string Modifier,
    PayTransitionWriteExpectation WriteExpectation = PayTransitionWriteExpectation.Any,
    bool RepairSafePrerequisites = false,
    int? ExpectedContractorId = null,
    DateTime? ExpectedEmploymentStartDate = null);
