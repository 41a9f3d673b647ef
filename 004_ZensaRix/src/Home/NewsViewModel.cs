/*
 * Exposes a command that opens a given URL through the operating system shell. Both constructors
 * wire the same command.
 */
using Yummy.App;
using System.Diagnostics;
using Prism.Commands;
using Yummy.Types;

namespace ZensaRix.Home
{
    public class NewsViewModel : BindableBase
    {
        readonly FarmAppSettings farmApp;
        readonly IAppConfig localConfig;

        public NewsViewModel()
        {
            this.LaunchUrlCommand = new DelegateCommand<string>(ExecuteLaunchUrl);
        }

        public NewsViewModel(FarmAppSettings farmApp, IAppConfig localConfig)
        {
            this.LaunchUrlCommand = new DelegateCommand<string>(ExecuteLaunchUrl);
        }

        public DelegateCommand<string> LaunchUrlCommand { get; private set; }

        private void ExecuteLaunchUrl(string url)
        {
            var startInfo = new ProcessStartInfo(url);
            // With shell execute, a URL opens in its default handler instead of being launched as
            // an executable path. On .NET Core this defaults to false, so it must be set here.
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }
    }
}
