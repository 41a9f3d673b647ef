using Yummy.Types;

namespace Yummy.Picking;

/// <summary>
/// Replaces the stored tray definition that has TrayDefinition's id with TrayDefinition.
/// </summary>
public record UpdateTrayDefinitionCommand(Guid Id, TrayDefinition TrayDefinition) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<UpdateTrayDefinitionCommand>.Create(this, orgCode, username, stationName);
}
