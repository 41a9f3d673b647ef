using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZensaRix.Performance
{
    /// <summary>
    /// Interaction logic for DetectiveView.xaml
    /// </summary>
    public partial class DetectiveView : UserControl
    {

        public DetectiveView()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            // Hook up the KeyDown for the TextBox (only once)
            searchBox.KeyDown += SearchBox_KeyDown;
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
			// Any key clears the message and old results before Enter runs a new search.
			if (this.DataContext is DetectiveViewModel vm)
            {
                vm.CodeSearchMessage = "";
                vm.searchResults.Clear(); // Clear previous results

                if (e.Key == Key.Enter)
                {
                    vm.RunSearchCommand.Execute();
                }
            }
        }
	}
}
