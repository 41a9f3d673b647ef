namespace ZensaRix.Setup;

/// <summary>
/// The barcode sheets the tray definitions page prints: picking tray numbers, container
/// quantities of a tray definition, or the preset weigh-in quantities.
/// </summary>
public enum TrayBarcodePdfKind
{
   Tray,
   ContainerQuantity,
   Quantity,
}

/// <summary>
/// Whether a container quantity counts outer or inner containers; the integer value goes into the
/// label, the same values as QuantityType on the Barcodes screen.
/// </summary>
public enum TrayContainerQuantityBasis
{
   Outer = 1,
   Inner = 2,
}
