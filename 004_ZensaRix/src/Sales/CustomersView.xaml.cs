namespace ZensaRix.Sales
{
    /// <summary>
    /// Interaction logic for CustomersView.xaml
    /// </summary>
    public partial class CustomersView
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public CustomersView()
        {
            this.InitializeComponent();
        }
    }
}
