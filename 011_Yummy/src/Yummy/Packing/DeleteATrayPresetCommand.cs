/*
 * Command to delete a tray preset. Accept produces a TrayPresetDeletedEvent with a fresh Guid and
 * the same preset, and Envelop wraps the command with the caller's details.
 */
namespace Yummy.Packing;

using Yummy.Types;

public class DeleteATrayPresetCommand(Guid id, PalletTrayPreset preset) : IYummyCommand
{
    private readonly Guid id = id;
    private readonly PalletTrayPreset preset = preset;

    public TrayPresetDeletedEvent Accept()
    {
        return new TrayPresetDeletedEvent(Guid.NewGuid(), preset);
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<DeleteATrayPresetCommand>.Create(this, orgCode, username, stationName);
    }

    public Guid Id => id;

    public PalletTrayPreset Preset => preset;
}
