/*
 * Approves unit pay rates for a session; Accept copies the fields into a SessionRatesSetEvent, and
 * Envelop wraps the command with org code, user and station name.
 */
using Yummy.Types;

namespace Yummy.Payroll.Sessions;

public record SetSessionRatesCommand(
    Guid Id,
    int SessionId,
    UnitPayRate[] ApprovedRates,
    string ApprovedBy,
    DateTimeOffset ApprovedAt,
    string Notes) : IYummyCommand
{
    public SessionRatesSetEvent Accept() =>
        new SessionRatesSetEvent(Id, SessionId, ApprovedRates, ApprovedBy, ApprovedAt, Notes);

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SetSessionRatesCommand>.Create(this, orgCode, username, stationName);
}
