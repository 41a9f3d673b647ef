/*
 * Holds the user, device, organisation code and location chosen at startup, and exposes them
 * read-only through the command context interface. Nothing in the class changes them after
 * construction.
 */
using Talredex.Security;

namespace Talredex.Client;

public class ClientAppInfoService : IClientCommandContext
{
    private WappUser user;
    private Device device;
    private string orgCode;
    private string location;

    public ClientAppInfoService(WappUser user, Device device, string orgCode, string location)
    {
        this.device = device;
        this.user = user;
        this.orgCode = orgCode;
        this.location = location;
    }

    public Device Device => device;


    public WappUser User => user;

    public string CurrentOrgCode => orgCode;

    public string CurrentLocation => location;

}
