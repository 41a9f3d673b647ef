using Yummy.Central;

namespace Yummy.App;

/// <summary>
/// Settings for the central app, holding the signed-in user.
/// </summary>
public class CentralAppSettings
{
    private readonly YummyUser user;

    /// <summary>
    /// The user is fixed at construction and cannot be replaced afterwards.
    /// </summary>
    public CentralAppSettings(YummyUser user)
    {
        this.user = user;
    }

    public YummyUser User => user;
}
