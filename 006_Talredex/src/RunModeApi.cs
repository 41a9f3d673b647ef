/*
 * Names the run modes as string constants whose values equal their identifiers, and holds the
 * process-wide current mode, which starts as Production and any code can reassign.
 */
namespace Talredex;

public static class RunModeApi
{
    public const string Production = nameof(Production);
    public const string Debug = nameof(Debug);
    public const string DebugAuth = nameof(DebugAuth);
    public const string DeadlyProduction = nameof(DeadlyProduction);
    public const string Testing = nameof(Testing);
    public const string Staging = nameof(Staging);
    public const string ProductionTransition = nameof(ProductionTransition);

    public static string RunMode { get; set; } = RunModeApi.Production;
}
