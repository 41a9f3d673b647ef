/*
 * Read-only holder pairing a YummyUser, an organisation code and a TalredexReadySession, stored
 * exactly as passed without null checks.
 */
using Talredex.Client.Login;
using Yummy.Central;

namespace ZensaRix.App;
public class LoginReadyResult
{
    public LoginReadyResult(YummyUser user,string organisationCode,TalredexReadySession session)
    {
        User = user;
        OrganisationCode = organisationCode;
        Session = session;
    }

    public YummyUser User { get; }
    public string OrganisationCode { get; }
    public TalredexReadySession Session { get; }
}
