/*
 * Command carrying a session's finish time; Envelop wraps it for sending, and Accept builds the
 * matching SessionSnappedOffEvent from a result.
 */
namespace Yummy.Work
{
    using System;

    using Yummy.Types;

    public record SnapSessionOffCommand(Guid Id, int SessionId, DateTime FinishTime) : IYummyCommand
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<SnapSessionOffCommand>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// Copies Id, SessionId and FinishTime unchanged, so the event shares the command's Id;
        /// EventStream is left at its default of 30.
        /// </summary>
        public SessionSnappedOffEvent Accept(SessionTimeCommandResult result)
        {
            return new SessionSnappedOffEvent(this.Id, this.SessionId, this.FinishTime, result);
        }
    }
}
