namespace ZensaRix.Sales;

/// <summary>
/// The sales screen's two sheets; each name is a visual state of SalesView.
/// </summary>
public enum SaleScreenStates
{
    SaleSummary,
    SingleSale
}
