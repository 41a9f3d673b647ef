/*
 * Reads and writes the single "token" entry of the injected app config, passing back whatever its
 * Get and Set return.
 */
using Yummy.App;

namespace ZensaRix.App;
public class FMSTokenService
{
    readonly IAppConfig userConfig;
    public FMSTokenService(IAppConfig userConfig) 
    {
        this.userConfig = userConfig;
    }
    public string GetToken()
    {
        return userConfig.Get("token");
    }
    public bool SetToken(string token)
    {
        return userConfig.Set("token", token);
    }
}
