using Yummy.Types;

namespace ZensaRix.Shell.Common
{
    /// <summary>
    /// Set as MainViewModel.NoInternetVM while the farm's servers cannot be reached; null otherwise.
    /// Its view is the data template in FarmShellView.xaml.
    /// </summary>
    public class NoInternetViewModel : BindableBase
    {
    }
}
