/*
 * Add-fruit-grade command that either accepts into a FruitGradeAddedEvent or wraps itself in an
 * envelope with org, user and station.
 */
using Yummy.Types;

namespace Yummy.List;

using System.Text.Json.Serialization;

public record AddFruitGradeCommand(
    Guid Id,
    string GradeId,
    string Description)
    : IYummyCommand
{
    /// <summary>
    /// The event gets a fresh Guid rather than the command's Id.
    /// </summary>
    public FruitGradeAddedEvent Accept() => new (Guid.NewGuid(), GradeId, Description);

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<AddFruitGradeCommand>.Create(this, orgCode, username, stationName);
}
