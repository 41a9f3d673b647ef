namespace ZensaRix.Shed;

/// <summary>
/// The shed screen's sheets; each name is a visual state of ShedView.
/// </summary>
public enum ShedScreenStates
{
    ShedSummary,
    Pallets,
    SingleSale,
    OpenSale,
    SinglePallet,
    BuildPallet,
    FixPallet,
    ShedConfig,
    CentralShedConfig
}
