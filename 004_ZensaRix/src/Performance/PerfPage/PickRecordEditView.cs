/*
 * Code-behind for the pick record edit view; its constructor only loads the layout declared in
 * XAML.
 */
using Yummy.Agronomy;
using Yummy.List;
using Yummy.Picking;
using Yummy.Performance;
using Yummy.Picking.Crunch;
using Yummy.App;
using Yummy.Employees;
using Yummy.Contractors;
using Yummy.Types;

namespace ZensaRix.Performance.PerfPage
{
    /// <summary>
    /// Interaction logic for PickRecordEditView.xaml
    /// </summary>
    public partial class PickRecordEditView {
        public PickRecordEditView() {
            // Builds the element tree from the matching XAML file.
            InitializeComponent();
        }
    }
}
