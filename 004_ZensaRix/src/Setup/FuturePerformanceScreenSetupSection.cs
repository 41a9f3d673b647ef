/*
 * A setup section that holds only a title and a description. The base receives null as its third
 * argument, and Load and ApplyTo leave the configuration untouched.
 */
namespace ZensaRix.Setup;

public sealed class FuturePerformanceScreenSetupSection : PerformanceScreenSetupSectionBase
{
    public FuturePerformanceScreenSetupSection(string title, string description)
        : base(title, description, null)
    {
    }

    public override void Load(Yummy.App.PerformanceScreenConfiguration configuration)
    {
    }

    public override void ApplyTo(Yummy.App.PerformanceScreenConfiguration configuration)
    {
    }
}
