using System;

namespace ZensaRix.Setup;

/// <summary>
/// Represents one punnet type and a user-selected count for box sheet printing.
/// </summary>
public sealed class PunnetBoxPdfPrintItemViewModel(PunnetTypePriceEditViewModel punnetType, int punnetCount)
{
    /// <summary>
    /// Gets the source punnet type.
    /// </summary>
    public PunnetTypePriceEditViewModel PunnetType { get; } = punnetType ?? throw new ArgumentNullException(nameof(punnetType));

    /// <summary>
    /// Gets the punnet type identifier.
    /// </summary>
    public int PunnetTypeId => PunnetType.PunnetTypeId;

    /// <summary>
    /// Gets the display description.
    /// </summary>
    public string Description => PunnetType.Description;

    /// <summary>
    /// Gets the selected division code used for packaging and cost calculations.
    /// </summary>
    public string? DivisionCode => PunnetType.Division?.DivisionCode;

    /// <summary>
    /// Gets the number of punnet sheets to include.
    /// </summary>
    public int PunnetCount { get; } = punnetCount;
}
