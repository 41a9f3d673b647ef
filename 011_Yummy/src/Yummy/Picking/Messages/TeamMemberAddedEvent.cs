/*
 * Immutable event recording that a member was added to a team, holding an id and the member.
 * Envelop wraps it in a typed envelope with organisation, user and station context.
 */
using Yummy.Types;

namespace Yummy.Picking.Messages
{
    public class TeamMemberAddedEvent : IYummyEvent
    {
        public TeamMemberAddedEvent(Guid id, TeamMember teamMember, int eventStream = 40)
        {
            this.id = id;
            this.teamMember = teamMember;
        }

        private readonly Guid id;
        private readonly TeamMember teamMember;

        /// <summary>
        /// Returns the constant 40 regardless of the constructor's eventStream argument.
        /// </summary>
        public int EventStream
        {
            get { return 40; }
        }

        public Guid Id
        {
            get { return id; }
        }

        public TeamMember TeamMember
        {
            get { return teamMember; }
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<TeamMemberAddedEvent>.Create(this, orgCode, username, stationName);
        }
    }
}
