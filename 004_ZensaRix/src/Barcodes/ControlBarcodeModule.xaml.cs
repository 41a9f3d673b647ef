/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent, building
 * the element tree declared in its paired XAML; no other logic lives here.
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
    /// Interaction logic for ControlBarcodeModule.xaml
    /// </summary>
    public partial class ControlBarcodeModule : UserControl
    {
        public ControlBarcodeModule()
        {
            InitializeComponent();
        }
    }
}
