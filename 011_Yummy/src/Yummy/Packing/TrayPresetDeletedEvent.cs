/*
 * Announces that a tray preset was removed, carrying the whole preset rather than an identifier.
 * Envelop passes nothing to Envelope.Create after the station name.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{
    public class TrayPresetDeletedEvent : IYummyEvent
    {
        private readonly Guid id;
        private readonly PalletTrayPreset preset;

        public TrayPresetDeletedEvent(Guid id, PalletTrayPreset preset)
        {
            this.id = id;
            this.preset = preset;
        }

        public Guid Id => id;
        public PalletTrayPreset Preset => preset;

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<TrayPresetDeletedEvent>.Create(this, orgCode, username, stationName);
        }

        public int EventStream => 50;
    }
}
