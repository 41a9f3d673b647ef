/*
 * Immutable event recording that a team member moved from one team to another, carrying an id plus
 * the member's old and new state. Envelop wraps the event in a typed envelope tagged with the
 * organisation code, user name and station name.
 */
using Yummy.Types;

namespace Yummy.Picking.Messages
{
    public class MemberChangedTeamsEvent : IYummyEvent
    {
        private readonly Guid id;
        private readonly TeamMember oldTeamMember;
        private readonly TeamMember newTeamMember;

        public MemberChangedTeamsEvent(Guid id, TeamMember oldTeamMember, TeamMember newTeamMember, int eventStream = 40)
        {
            this.id = id;
            this.oldTeamMember = oldTeamMember;
            this.newTeamMember = newTeamMember;
        }

        /// <summary>
        /// Returns the constant 40 for every instance, whatever value was passed to the
        /// constructor's eventStream argument.
        /// </summary>
        public int EventStream
        {
            get { return 40; }
        }

        public Guid Id
        {
            get { return id; }
        }

        public TeamMember OldTeamMember
        {
            get { return oldTeamMember; }
        }

        public TeamMember NewTeamMember
        {
            get { return newTeamMember; }
        }

        /// <summary>
        /// Delegates to Envelope&lt;MemberChangedTeamsEvent&gt;.Create, passing this event and the
        /// three context strings unchanged.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            var envelope = Envelope<MemberChangedTeamsEvent>.Create(this, orgCode, username, stationName);
            return envelope;
        }
    }
}
