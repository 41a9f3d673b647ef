/*
 * Update-division command shaped like the create command: Accept copies every field into a
 * DivisionUpdatedEvent, and Envelop wraps the command itself.
 */
using System.Text.Json.Serialization;
using Yummy.Types;

namespace Yummy.List;



public record UpdateDivisionCommand(
    Guid Id,
    string DivisionCode,
    string Name,
    bool IsDefault,
    bool Archived,
    string CostCentreCode
): IYummyCommand
{
    /// <summary>
    /// Each call makes a fresh Guid and drops the command's Id; stream 5 is passed even though it
    /// equals the event's default.
    /// </summary>
    public DivisionUpdatedEvent Accept() => new (
        Guid.NewGuid(),
        DivisionCode,
        Name,
        IsDefault,
        Archived,
        CostCentreCode,
        5);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<UpdateDivisionCommand>.Create(this, orgCode, username, stationName);
}
