namespace ZensaRix.Barcodes
{
    /// <summary>
    /// Whether a container quantity label counts outer containers (trays) or inner ones (punnets);
    /// the integer value is written into the label, so the values are fixed, as in PickQtyVariants.
    /// </summary>
    public enum QuantityType
    {
        Outer = 1,
        Inner = 2,
    }
}
