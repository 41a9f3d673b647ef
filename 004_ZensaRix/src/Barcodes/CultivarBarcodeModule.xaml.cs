/*
 * Code-behind for a WPF user control; its constructor only runs InitializeComponent to create the
 * elements declared in the matching XAML and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Punfai.Report;
using Yummy.Client;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Types;
using ZensaRix.Printing;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes
{
    /// <summary>
    /// Interaction logic for CultivarBarcodeModule.xaml
    /// </summary>
    public partial class CultivarBarcodeModule : UserControl
    {
        public CultivarBarcodeModule()
        {
            InitializeComponent();
        }
    }
}
