/*
 * Code-behind for the day view; it only loads the layout declared in its XAML.
 */
using System.CodeDom.Compiler;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using Yummy.Client.UI;
using Yummy.Types;

namespace ZensaRix.Work.PunnetIssue
{
    public partial class PissuDayView : UserControl
    {
        public PissuDayView()
        {
            this.InitializeComponent();
        }
    }
}
