using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// Asks the server to open the day's balances at a location from the previous closings; Hard
/// redoes openings already made.
/// </summary>
public record RollOverBalancesCommand(Guid Id, DateTime WorkDate, int LocationId, bool Hard) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<RollOverBalancesCommand>.Create(this, orgCode, username, stationName);
}

/// <summary>
/// Asks the server to close the day's balances at a location for every packer who packed nothing,
/// at what they hold.
/// </summary>
public record SetBulkAbsentCommand(Guid Id, DateTime WorkDate, int LocationId) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<SetBulkAbsentCommand>.Create(this, orgCode, username, stationName);
}
