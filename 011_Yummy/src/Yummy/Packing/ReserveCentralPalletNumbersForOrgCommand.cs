/*
 * Requests central pallet numbers for an organisation with a range limit, and turns the request
 * into a CentralPalletNumbersReservedEvent.
 */
using Yummy.Types;
using System;

namespace Yummy.Packing
{
    public class ReserveCentralPalletNumbersForOrgCommand : IYummyCommand
    {
        readonly Guid id;
        readonly string orgCode;
        readonly int rangeLimit;

        public ReserveCentralPalletNumbersForOrgCommand(Guid id, string orgCode, int rangeLimit)
        {
            this.id = id;
            this.orgCode = orgCode;
            this.rangeLimit = rangeLimit;
        }

        public CentralPalletNumbersReservedEvent Accept()
        {
            // The event gets a fresh guid on each call, so it never shares the command's id, and
            // two calls give two different event ids.
            return new CentralPalletNumbersReservedEvent(Guid.NewGuid(), orgCode, rangeLimit);
        }

        public Guid Id => id;

        public string OrgCode => orgCode;

        public int RangeLimit => rangeLimit;

        /// <summary>
        /// The envelope uses the orgCode argument, not the stored field, so the two can differ.
        /// Nothing is passed after the station name.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<ReserveCentralPalletNumbersForOrgCommand>.Create(this, orgCode,  username, stationName);
        }
    }
}
