/*
 * Holds an access token, a refresh token and an expiry time, and builds one from named settings.
 * `Create` runs `Validate` first and reads the three values only when all of them are present.
 * Otherwise it returns a failed result with `Validate`'s message.
 */
namespace Talredex.Client.Auth;

public record ClientTokenInfo(
    string AccessToken,
    string RefreshToken,
    DateTimeOffset ExpiresAt)
{
    /// <summary>
    /// The comparison is strictly greater-than against UTC now, so a token still counts as valid at
    /// its exact expiry instant.
    /// </summary>
    public bool IsExpired => DateTimeOffset.UtcNow > ExpiresAt;

    /// <summary>
    /// The checks stop at the first missing value. For example, with both tokens absent, the
    /// message names only the access token.
    /// </summary>
    public static Result Validate(SettingTool s)
    {
        if (s.Get(nameof(ClientTokenInfo.AccessToken)) is null)
        {
            return Result.Fail("missing access token");
        }
        if (s.Get(nameof(ClientTokenInfo.RefreshToken)) is null)
        {
            return Result.Fail("missing refresh token");
        }
        if (s.GetDateTimeOffset(nameof(ClientTokenInfo.ExpiresAt)) is null)
        {
            return Result.Fail("missing expiry time");
        }
        return Result.Succeed("ok");
    }

    public static Result<ClientTokenInfo> Create(SettingTool s)
    {
        var validation = Validate(s);
        if (!validation.Success)
        {
            return Result.Fail<ClientTokenInfo>(validation.Message);
        }

        // These reads depend on `Validate` having just found each setting non-null; each setting
        // is fetched a second time here.
        var tokenInfo = new ClientTokenInfo
        (
            s.Get(nameof(ClientTokenInfo.AccessToken)!),
            s.Get(nameof(ClientTokenInfo.RefreshToken))!,
            s.GetDateTimeOffset(nameof(ClientTokenInfo.ExpiresAt)).Value);
        return Result.Succeed(tokenInfo, "ok");
    }
}
