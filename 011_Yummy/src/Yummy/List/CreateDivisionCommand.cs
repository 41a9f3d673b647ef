/*
 * Create-division command: Accept copies every field into a DivisionCreatedEvent, and Envelop
 * wraps the command itself with org, user and station.
 */
using System.Text.Json.Serialization;
using Yummy.Types;

namespace Yummy.List;


public record CreateDivisionCommand(
    Guid Id,
    string DivisionCode,
    string Name,
    bool IsDefault,
    bool Archived,
    string CostCentreCode
): IYummyCommand
{
    /// <summary>
    /// A new Guid is made per call, so accepting twice gives two distinct event Ids; stream 5 is
    /// passed explicitly.
    /// </summary>
    public DivisionCreatedEvent Accept() => new (
        Guid.NewGuid(),
        DivisionCode,
        Name,
        IsDefault,
        Archived,
        CostCentreCode,
        5);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<CreateDivisionCommand>.Create(this, orgCode, username, stationName);
}
