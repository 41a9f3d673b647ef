using System.Windows.Controls;

namespace ZensaRix.Agronomy {
    /// <summary>
    /// AgronomyOverView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AgronomyOverView : UserControl {
        public AgronomyOverView() {
            // Loads the XAML and assigns seasonRegion and header; they are null before this.
            InitializeComponent();
        }
    }
}
