/*
 * Code-behind for the worker tag barcode control; its constructor only initialises the XAML
 * components.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using Yummy;
using Yummy.Client.DataStore;
using Yummy.Employees;
using Yummy.Hardware;
using Yummy.Types;
using ZensaRix.CommonViews;
using ZensaRix.Utils;
using ZensaRix.Printing;

namespace ZensaRix.Barcodes
{
    public partial class WorkerTagBarcodeModule : UserControl
    {
        public WorkerTagBarcodeModule()
        {
            InitializeComponent();
        }
    }
}
