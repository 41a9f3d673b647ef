using Microsoft.Extensions.Configuration;

namespace Yummy.App;

/// <summary>
/// Resolves org-scoped secret config with the platform common-secret fallback.
/// </summary>
public static class SecretExtensions
{
    /// <summary>
    /// Reads an org-specific secret and falls back to the platform common secret.
    /// </summary>
    public static string? GetFarmSecret(
        this IConfiguration config,
        string baseName,
        string orgCode)
    {
        // Reads the common key first so it can act as the default when the org key is absent.
        string commonKey = $"common-{baseName}";
        string orgKey = $"{orgCode}-{baseName}";
        string? commonSecret = config.GetValue<string>(commonKey);
        // The org value wins whenever the key is present; when both are absent the result is null.
        return config.GetValue<string>(orgKey, commonSecret);
    }

    /// <summary>
    /// Section overload keeps client config code readable.
    /// </summary>
    public static string? GetFarmSecret(
        this IConfigurationSection section,
        string baseName,
        string orgCode)
    {
        // Same lookup as the configuration overload, with key names relative to this section.
        string commonKey = $"common-{baseName}";
        string orgKey = $"{orgCode}-{baseName}";
        string? commonSecret = section.GetValue<string>(commonKey);
        return section.GetValue<string>(orgKey, commonSecret);
    }

    /// <summary>
    /// Reads the platform common secret from a section.
    /// </summary>
    public static string? GetCommonSecret(
        this IConfigurationSection section,
        string baseName)
    {
        string commonKey = $"common-{baseName}";
        return section.GetValue<string>(commonKey);
    }
}
