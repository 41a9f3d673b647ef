using System.Windows;
using ZensaRix.Screens.Users.Login;
using ZensaRix.Screens.License;
using ZensaRix.Shell.Common;
using ZensaRix.Shell.UICore;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Client.Controllers;
using Yummy.Client.EventStore;
using Yummy.Client.UI;
using Yummy.Constants;
using Yummy.Logging;
using Yummy.Storage;
using Yummy.Sync;
using Yummy.Types;

namespace ZensaRix.Shell
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Layout comes from the XAML. The DataContext is set elsewhere.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
        }
    }
}
