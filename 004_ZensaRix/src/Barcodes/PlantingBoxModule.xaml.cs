/*
 * Code-behind for the planting box view; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{

    public partial class PlantingBoxModule : UserControl
    {

        public PlantingBoxModule()
        {
            InitializeComponent();
        }
    }
}
