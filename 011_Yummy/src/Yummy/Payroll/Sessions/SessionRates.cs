using Yummy.Types;

namespace Yummy.Payroll;

/// <summary>
/// A rate approved for a unit of a session.
/// </summary>
public record UnitPayRate(string UnitName, decimal Rate, int PayBy);

/// <summary>
/// The rate a session's unit is paid at, with the base rate approved for such sessions and who
/// approved it.
/// </summary>
public record SessionRate(int SessionId, string UnitName, decimal? Rate, decimal? BaseRate, int PayBy,
    string ApprovedBy, DateTimeOffset? ApprovedAt, string Notes);

/// <summary>
/// A session's unit rates were approved (see SetSessionRatesCommand).
/// </summary>
public record SessionRatesSetEvent(Guid Id, int SessionId, UnitPayRate[] ApprovedRates, string ApprovedBy,
    DateTimeOffset ApprovedAt, string Notes, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SessionRatesSetEvent>.Create(this, orgCode, username, stationName);
}
