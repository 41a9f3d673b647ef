/*
 * Code-behind for a WPF user control; the constructor only calls InitializeComponent to
 * instantiate the elements its XAML declares, and nothing else is defined here.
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
    /// Interaction logic for FieldBarcodeModule.xaml
    /// </summary>
    public partial class FieldBarcodeModule : UserControl
    {
        public FieldBarcodeModule()
        {
            InitializeComponent();
        }
    }
}
