namespace ZensaRix.Performance.Pick {
    public partial class BlockVarietyActionView : System.Windows.Controls.UserControl {
        public BlockVarietyActionView() {
            InitializeComponent();
        }
    }
}
