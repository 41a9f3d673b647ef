/*
 * Announces a saved tray preset. SaveATrayPresetCommand.Accept creates it with a new guid, so its
 * id never matches the command's. Like the deleted-preset event, it passes nothing to
 * Envelope.Create after the station name.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{
    public class TrayPresetSavedEvent : IYummyEvent
    {
        readonly Guid id;
        readonly PalletTrayPreset preset;

        public TrayPresetSavedEvent(Guid id, PalletTrayPreset preset)
        {
            this.id = id;
            this.preset = preset;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<TrayPresetSavedEvent>.Create(this, orgCode, username, stationName);
        }

        public Guid Id => id;
        public PalletTrayPreset Preset => preset;
        public int EventStream => 50;
    }
}
