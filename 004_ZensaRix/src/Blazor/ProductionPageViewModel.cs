/*
 * Navigation view model whose only setup is the Production page title.
 */
using Yummy.Client.UI;

namespace ZensaRix.Blazor;

public sealed class ProductionPageViewModel : NavigationViewModelBase
{
    public ProductionPageViewModel()
    {
        Title = "Production";
    }
}
