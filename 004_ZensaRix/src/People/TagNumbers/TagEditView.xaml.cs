/*
 * Code-behind for the tag edit view. Its Add button runs the view model's add command and then
 * puts the cursor back in the employee id input, ready for the next entry.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.People.TagNumbers 
{
    /// <summary>
    /// Interaction logic for TagEditView.xaml
    /// </summary>
    public partial class TagEditView : UserControl
    {
        public TagEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the DataContext; the click handler below relies on it being a TagNumberEditVM.
        /// </summary>
        public TagNumberEditVM VM
        {
            get => DataContext as TagNumberEditVM;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            VM.AddCommand.Execute();
            inputEmployeeId.Focus();
        }
    }
}
