/*
 * Requests that a tray preset be saved, and turns it into a TrayPresetSavedEvent holding the same
 * preset instance.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{
    public class SaveATrayPresetCommand : IYummyCommand
    {
        readonly Guid id;
        readonly PalletTrayPreset preset;

        public SaveATrayPresetCommand(Guid id, PalletTrayPreset preset)
        {
            this.id = id;
            this.preset = preset;
        }

        public TrayPresetSavedEvent Accept()
        {
            // A new guid on each call means the event id is unrelated to the command id.
            return new TrayPresetSavedEvent(Guid.NewGuid(), preset);
        }

        public Guid Id => id;
        public PalletTrayPreset Preset => preset;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<SaveATrayPresetCommand>.Create(this, orgCode, username, stationName);
        }
    }
}
