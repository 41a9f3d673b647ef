/*
 * Code-behind for the home page control; its constructor only loads the XAML-defined layout.
 */
using Yummy.App;
using System.Windows;
using System.Windows.Controls;
using ZensaRix;
using Yummy.Types;

namespace ZensaRix.Home
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : UserControl
    {
        public HomePage()
        {
            InitializeComponent();
        }

    }
}
