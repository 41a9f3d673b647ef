using Yummy.Types;

namespace ZensaRix.Shell.Common
{
    /// <summary>
    /// Stands in a screen's LoadingVM while its data loads: a screen sets it to show the loading
    /// panel and clears it (null) when done. Its view is the data template in FarmShellView.xaml.
    /// </summary>
    public class LoadingViewModel : BindableBase
    {
    }
}
