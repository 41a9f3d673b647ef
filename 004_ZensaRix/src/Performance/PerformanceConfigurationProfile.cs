/*
 * Describes the named screen presets and works out which preset, if any, a given screen
 * configuration amounts to. Each preset holds a factory rather than an instance, so every caller
 * gets its own configuration to modify.
 */
using Yummy.App;

namespace ZensaRix.Performance;

/// <summary>
/// Immutable preset descriptor. The factory creates a fresh screen configuration.
/// </summary>
public sealed record PerformanceConfigurationProfile(
    string Key,
    string Title,
    string Description,
    Func<PerformanceScreenConfiguration> CreateConfiguration);

public static class PerformanceConfigurationProfiles
{
    public static PerformanceConfigurationProfile Full { get; } = new(
        "full",
        "Full",
        "The established detailed Performance composition.",
        PerformanceScreenConfigurationModel.FullProfile);

    public static PerformanceConfigurationProfile Simplified { get; } = new(
        "simplified",
        "Simplified",
        "A reduced Picking composition without pay-sensitive components.",
        PerformanceScreenConfigurationModel.SimplifiedProfile);

    public static IReadOnlyList<PerformanceConfigurationProfile> All { get; } =
        [Full, Simplified];

    /// <summary>
    /// Builds a fresh configuration for each preset and compares it after normalization, checking
    /// Full before Simplified, and a customized configuration yields null.
    /// </summary>
    public static PerformanceConfigurationProfile? Match(PerformanceScreenConfiguration configuration) =>
        All.FirstOrDefault(profile => PerformanceScreenConfigurationModel.Equivalent(
            profile.CreateConfiguration(), configuration));
}
