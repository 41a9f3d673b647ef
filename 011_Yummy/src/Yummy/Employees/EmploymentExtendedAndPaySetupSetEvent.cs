/*
 * Records an employment extension with its pay setup, and wraps that record in an envelope stamped
 * with org code, user and station.
 */
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Built by the extend command's Accept with dates cut to midnight; EventStream defaults to the pay
/// anchor stream.
/// </summary>
public sealed record EmploymentExtendedAndPaySetupSetEvent(
    Guid Id,
    int EmployeeId,
    DateTime EmploymentStartDate,
    DateTime NewTerminationDate,
    DateTime PayEffectiveDate,
    int ContractorId,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase,
    int EventStream = (int)StreamEvents.EmploymentPayAnchorInitialized)
        : IYummyEvent
{
    public IEnvelope Envelop(
        string orgCode,
        string username,
        string stationName)
        => Envelope<EmploymentExtendedAndPaySetupSetEvent>.Create(
            this,
            orgCode,
            username,
            stationName);
}
