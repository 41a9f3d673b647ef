/*
 * Code-behind for the main window; its constructor only loads the markup-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using ZensaRix.Shell.Common;
using ZensaRix.Shell.UICore;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Client.EventStore;
using Yummy.Client.UI;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;

namespace ZensaRix.Shell
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }
    }
}
